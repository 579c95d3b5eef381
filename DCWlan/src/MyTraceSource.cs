using System.Diagnostics;

using System.Windows;
using System.Windows.Threading;
using System.Net.NetworkInformation;

using System.Management;
using System.Diagnostics.Tracing;
using DCWlanProfile;
using System.Net.Sockets;
using System.Xml.Serialization;


class MyTraceSource : TraceSource
{
   /// <summary>
   /// Set only through the property; the config file's attribute is read while it is null.
   /// </summary>
   protected string useseperatedlogfileattribute;
   public MyTraceSource(string s, SourceLevels l)
      : base(s, l)
   { }

   public MyTraceSource(string s)
      : base(s)
   {
   }


   /// <summary>
   /// The attribute of this source's entry in the config file, or the value set here; "" when
   /// neither gives one.
   /// </summary>
   public string UseSeperatedLogFileAttribute
   {
      get { return useseperatedlogfileattribute ?? Attributes["UseSeperatedLogFileAttribute"] ?? ""; }
      set { useseperatedlogfileattribute = value; }
   }

   /// <summary>
   /// Declaring the attribute lets a TraceSource entry in the config file carry
   /// UseSeperatedLogFileAttribute. Without it, TraceSource rejects the attribute as unsupported.
   /// </summary>
   protected override string[] GetSupportedAttributes()
   {
      string[] attributes = null;
      attributes = new string[1];
      attributes[0] = "UseSeperatedLogFileAttribute";
      return attributes;
   }
}
