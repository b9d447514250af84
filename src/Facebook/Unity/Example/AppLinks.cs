/*
 * Menu that requests the app link and, on mobile only, the deferred app link, passing both results
 * to HandleResult.
 */
using UnityEngine;

namespace Facebook.Unity.Example
{
	internal class AppLinks : MenuBase
	{
		protected override void GetGui () 
		{
			if (Button("Get App Link")) 
			{
				FB.GetAppLink(HandleResult);
			}

			// Deferred AppLinks section
			if (Constants.IsMobile && Button("Fetch Deferred App Link"))
			{
				FB.Mobile.FetchDeferredAppLinkData(HandleResult);
			}
		}
	}
}
