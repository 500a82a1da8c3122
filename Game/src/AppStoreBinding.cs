/*
 * Opens the given URL through Unity's Application.OpenURL.
 */
using UnityEngine;
 
public class AppStoreBinding: MonoBehaviour  
{
	public static void GotoComment(string url){
		Application.OpenURL(url);
	}		
}
