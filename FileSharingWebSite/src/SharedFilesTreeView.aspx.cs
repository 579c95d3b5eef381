/*
 * Shows the shared folder as a tree that loads one level at a time, and downloads a file when its
 * node is selected. Page_Load adds a root node holding the shared folder path; expanding a node
 * raises TreeView1_TreeNodePopulate, which calls LoadDirectoryLevel to add its folders and files.
 * Child node values carry a doubled backslash right after the shared root, so the populate and
 * selection handlers can split off the root and compare it with the current setting. When they
 * differ, the handlers offer or force a page refresh using localized strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Resources;
using System.Reflection;
using System.Globalization;
using System.Threading;

namespace FileSharingWebSite
{
    public class SharedFilesTreeView : BasePage
    {
        private ResourceManager rm;
        private string HostConfigChangedPageWillRefresh = "";
        private string HostConfigChangedClickToRefresh = "";
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.TreeView TreeView1;
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // Called on every request, postbacks included, because the handlers below compare
            // against and display these strings.
            LoadLocalizedStrings();
            if (!this.Page.IsPostBack)
            {
                TreeNode rootNode = new TreeNode();
                // Text shows the folder icon and virtual name; Value holds the physical path with
                // no doubled backslash, so populating it takes the plain branch in
                // TreeView1_TreeNodePopulate.
                rootNode.Text = " <img alt='' src='../../FS_Web_Supporting_Files/folder1.ico' width=16px height=16px style='border-width:0px'/>" + ConfigurationSettings.VirtualPath ;
                rootNode.Value = ConfigurationSettings.SharedFolderPath;
                rootNode.NavigateUrl = "";
                rootNode.PopulateOnDemand = true;
                this.TreeView1.Nodes.Add(rootNode);
                // Asks browsers not to store the page, so a revisit rebuilds the tree from the
                // current folder.
                Response.Cache.SetNoStore();
                

            }
        }
        
       /// <summary>
       /// Lists one level only; deeper levels load when their node is expanded.
       /// </summary>
       private void LoadDirectoryLevel(String path, TreeNode parent)
       {
           try
           {
            //find out what the selected directory is    
            if (path.StartsWith(ConfigurationSettings.SharedFolderPath))
            {
                // Collapses the root marker added to child values, e.g. C:\Share\\Docs back to
                // C:\Share\Docs, before touching the file system.
                if (path.IndexOf("\\\\") > 0)
                {
                    path = path.Replace("\\\\", "\\");
                }

                // Stops on paths that resolve outside the shared root, for example through ..
                // segments.
                if (!IsUnderSharedFolder(path))
                {
                    return;
                }

                //stick all the directories in the tree
                //remove any/all hidden directories
                System.IO.DirectoryInfo dirinfo = new System.IO.DirectoryInfo(path);
                // An access error here or in GetFiles is caught below and traced, leaving any
                // nodes already added.
                System.IO.DirectoryInfo[] dirs = dirinfo.GetDirectories();
                foreach (System.IO.DirectoryInfo dir in dirs)
                {
                    // Hidden entries are skipped by testing the Hidden bit of the attribute flags.
                    if ((dir.Attributes & System.IO.FileAttributes.Hidden) != System.IO.FileAttributes.Hidden)
                    {

                        TreeNode directoryNode = new TreeNode();
                        directoryNode.Text = " <img alt='' src='../../FS_Web_Supporting_Files/folder1.ico' width=16px height=16px style='border-width:0px'/>" + dir.Name;
                        directoryNode.Value = path + "\\" + dir.Name;
                        directoryNode.ToolTip = directoryNode.Value;
                        // Inserts the root marker: with shared root C:\Share and path C:\Share,
                        // folder Docs gets C:\Share\Docs, then C:\Share\\Docs; the tooltip keeps
                        // the single-backslash form.
                        directoryNode.Value = directoryNode.Value.Replace(ConfigurationSettings.SharedFolderPath, ConfigurationSettings.SharedFolderPath + "\\");
                        directoryNode.Collapse();
                        // Each folder starts collapsed and loads its children only when expanded.
                        directoryNode.PopulateOnDemand = true;
                        directoryNode.SelectAction = TreeNodeSelectAction.SelectExpand;
                        parent.ChildNodes.Add(directoryNode);
                    }
                }

                //remove any/all hidden files
                System.IO.FileInfo[] files = dirinfo.GetFiles("*");
                foreach (System.IO.FileInfo file in files)
                {
                    if ((file.Attributes & System.IO.FileAttributes.Hidden) != System.IO.FileAttributes.Hidden)
                    {
                        TreeNode fileNode = new TreeNode();
                        fileNode.Text = " <img alt='' src='../../FS_Web_Supporting_Files/doc.ico' width=16px height=16px style='border-width:0px'/>" + file.Name;
                        fileNode.Value = path + "\\" + file.Name;
                        fileNode.ToolTip = fileNode.Value;
                        // File nodes get the same root marker but are not populated on demand, so
                        // they act as leaves whose selection triggers the download.
                        fileNode.Value = fileNode.Value.Replace(ConfigurationSettings.SharedFolderPath, ConfigurationSettings.SharedFolderPath + "\\");
                        fileNode.SelectAction = TreeNodeSelectAction.SelectExpand;
                        parent.ChildNodes.Add(fileNode);
                    }
                }
            }
           }
           catch (Exception ex)
           {
               Trace.Write("Exception occurred while Recursion Directories exception Details = "+ex.Message.ToString());
           }
       }

        protected void TreeView1_TreeNodePopulate(object sender, TreeNodeEventArgs e)
        {
            // Call the LoadDirectoryLevel method to load the next level
            String nodeVal = e.Node.Value;
            if(nodeVal.Length != 0)
            {
                // No marker means the root node, whose value is the shared path itself.
                if(nodeVal.IndexOf("\\\\") < 0)
                {
                    LoadDirectoryLevel(e.Node.Value,e.Node);
                }
                else
                {
                    string nodeRoot = nodeVal.Remove(nodeVal.IndexOf("\\\\"));
                    nodeVal = nodeVal.Replace("\\\\", "\\");

                    // Same root as the current setting: load the level normally;
                    // LoadDirectoryLevel removes the marker itself.
                    if (nodeRoot.Equals(ConfigurationSettings.SharedFolderPath))
                    {
                        LoadDirectoryLevel(e.Node.Value,e.Node);
                    }
                    else
                    {
                        // The shared folder changed since this node was built; if the old path
                        // still exists, one child with the click-to-refresh text is shown instead
                        // of its contents, otherwise nothing is added.
                        if (System.IO.Directory.Exists(nodeVal))
                        {
                            TreeNode node = new TreeNode();
                            // Reloads the strings if still empty so the refresh node never shows
                            // blank text.
                            if (HostConfigChangedClickToRefresh.Length == 0)
                            {
                                LoadLocalizedStrings();
                            }
                            node.Text = "<h2 style=\"color:Blue\">" + HostConfigChangedClickToRefresh + "</h2>";
                            // Its value equals the refresh text and has no marker, so selecting it
                            // reaches the last branch of TreeView1_SelectedNodeChanged.
                            node.Value = HostConfigChangedClickToRefresh;
                            node.SelectAction = TreeNodeSelectAction.SelectExpand;
                            e.Node.ChildNodes.Add(node);
                        }

                    }
                }
            }

        }
        protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
        {
            try
            {
                TreeView tree = (TreeView)sender;
                String selected = tree.SelectedNode.Value;
                if (selected.Length != 0)
                
                {
                    // Only values with the root marker after the first character are treated as
                    // files or folders; the root node and the refresh node skip this branch.
                    if (selected.IndexOf("\\\\") > 0)
                    {

                   
                        string nodeRoot = selected.Remove(selected.IndexOf("\\\\"));

                        if (nodeRoot.Equals(ConfigurationSettings.SharedFolderPath))
                        {

                            selected = selected.Replace("\\\\", "\\");
                            // Folder nodes fail File.Exists and do nothing here, since their
                            // select action already expands them.
                            if (IsUnderSharedFolder(selected) && System.IO.File.Exists(selected))
                            {
                                string[] pathParts = selected.Split('\\');
                                int count = pathParts.Length;
                                //we need to get the last split string which is the filename
                                String fileName = pathParts[count - 1];
                                string contentDetails = "attachment; filename=" + fileName;

                                int fileindex = fileName.LastIndexOf('.');
                                // Takes the text after the last dot, so report.pdf gives
                                // application/pdf; a name with no dot has LastIndexOf -1 and the
                                // whole name is used.
                                String formatType = fileName.Substring(fileindex + 1);

                                Response.ContentType = "application/" + formatType;
                                Response.AppendHeader("Content-Disposition", contentDetails);
                                Response.TransmitFile(selected);
                                // Sends the file and drops the page output, since Mono's End does
                                // not always abort the page.
                                Response.Flush();
                                Response.SuppressContent = true;
                                Response.End();
                            }
                        }
                        else
                        {
                            // A root mismatch means the shared folder changed after the tree was
                            // built; the tree is cleared and a zero-delay Refresh header reloads
                            // the page to rebuild it.
                            WebMsgBox.Show(HostConfigChangedPageWillRefresh);
                            TreeView1.Nodes.Clear();
                            Response.AddHeader("Refresh", "0;URL=SharedFilesTreeView.aspx");
                        }
                    }
                    else if (selected.Equals(HostConfigChangedClickToRefresh))
                    {
                        // Selecting the refresh node reloads the page the same way, without a
                        // message.
                        TreeView1.Nodes.Clear();
                        Response.AddHeader("Refresh", "0;URL=SharedFilesTreeView.aspx");
                    }
                }
            }
            catch (Exception ex) { Trace.Write("Exception in TreeView1_SelectedNodeChanged exception description = \"" + ex.Message.ToString() + "\""); }
        }
        private static bool IsUnderSharedFolder(string path)
        {
            // GetFullPath gives the system's own separator, which is not a backslash under Mono.
            char sep = System.IO.Path.DirectorySeparatorChar;
            // Trimming the trailing separator makes C:\Share\ and C:\Share compare equal.
            string root = System.IO.Path.GetFullPath(ConfigurationSettings.SharedFolderPath).TrimEnd(sep);
            string full = System.IO.Path.GetFullPath(path);
            // Adding the separator before StartsWith keeps a sibling such as C:\ShareX from
            // matching root C:\Share.
            return full.Equals(root, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(root + sep, StringComparison.OrdinalIgnoreCase);
        }

        private void LoadLocalizedStrings()
        {
            CultureInfo ci;
            string lang = "en-US";
            try
            {
                if (Request.UserLanguages != null)
                {
                    lang = Request.UserLanguages[0]; //extracting the language from HTTP Request
                }
                // A culture name the constructor rejects throws ArgumentException, handled below
                // by falling back to en-US.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(lang); //setting the the thread's culture as per language specified by user settting
                
            }
            catch (ArgumentException ex)
            {
                Trace.Write("The client's browser setting is neutral e.g. ja instead of ja-JP, excep = "+ ex.Message.ToString());
                lang = "en-US";
                Thread.CurrentThread.CurrentCulture = new CultureInfo(lang);

            }
            rm = new System.Resources.ResourceManager("Resources.Resource", Assembly.Load("App_GlobalResources")); //getting the strings from the resource file
            ci = Thread.CurrentThread.CurrentCulture; //getting the CurrentCulture from CurrentThread
            // Lookups use the culture chosen above; if either throws, both strings fall back to
            // fixed English text.
            try
            {
               
                if (rm != null)
                {
                    HostConfigChangedPageWillRefresh = rm.GetString("HostConfigChangedPageWillRefresh", ci);
                    HostConfigChangedClickToRefresh = rm.GetString("HostConfigChangedClickToRefresh", ci);
                }
               
            }
            catch (Exception ex)
            {
                Trace.Write("Exception occurred while reading from Resource file, details = \"" + ex.Message.ToString() + "\"");
                HostConfigChangedPageWillRefresh = "The Host has changed the shared folder. The page will be refreshed to show updated shared files.";
                HostConfigChangedClickToRefresh = "The Host has changed the shared folder, Click here to refresh."; 
            }
        }
    }
}
