using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Net.NetworkInformation;

namespace Pritebex.DirectClient
{
/**
 * IDirectClientUi - DC Client applications need to implement 
 * this interface to be managed by DC UI Manager
  */
public interface IDirectClientUI {
  /**
   *  Function to let DC UI Manager to Show/Hide the UI.
   *  @params[in] 'true' - to show the UI
   *  			  'false' - to hide the UI
   *  		     	
   *  @return 		'true' if DC UI Manager has successfully showed/hid the UI
   *			'false' otherwise
   */
    Boolean ShowUI(bool bShow);
};

}
