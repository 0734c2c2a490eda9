// Stand-in for the VK Unity plugin: WebView (no browser here: a page is logged and closed at once) and WebViewRequest.
using System;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
	public class WebViewRequest
	{
		public string NavigateToUrl;
		public string CloseWhenNavigatedToUrl;
		public Action<WebViewRequest> CallbackAction;
	}

	public class WebView : MonoBehaviour
	{
		static WebView instance;

		public static WebView Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("WebView");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<WebView>();
				}
				return instance;
			}
		}

		public void Add(WebViewRequest request)
		{
			Debug.Log("[VK WebView] open " + request.NavigateToUrl + " (closed: no browser in this host)");
			if (request.CallbackAction != null) request.CallbackAction(request);
		}
	}
}
