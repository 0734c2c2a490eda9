// Stand-in for the VK Unity plugin: Downloader (picture downloads; the engine stand-in draws nothing, so each answer is a blank texture) and DownloadRequest.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
	public class DownloadResult
	{
		public Texture2D texture;
	}

	public class DownloadRequest
	{
		public string url;
		public Action<DownloadRequest> onFinished;
		public DownloadResult DownloadResult;
	}

	public class Downloader : MonoBehaviour
	{
		readonly List<DownloadRequest> queue = new List<DownloadRequest>();

		public void download(DownloadRequest request) => queue.Add(request);

		void Update()
		{
			var now = queue.ToArray();
			queue.Clear();
			foreach (var request in now)
			{
				request.DownloadResult = new DownloadResult { texture = new Texture2D(100, 100) { name = request.url } };
				if (request.onFinished != null) request.onFinished(request);
			}
		}
	}
}
