// Stand-in for UniRx: ObservableWWW.LoadFromCacheOrDownload, a bundle download through the engine stand-in's WWW.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace UniRx
{
	public static class ObservableWWW
	{
		public static IObservable<AssetBundle> LoadFromCacheOrDownload(string url, int version)
		{
			return Observable.Create<AssetBundle>(observer =>
			{
				MainThreadDispatcher.StartUpdateMicroCoroutine(Fetch(url, version, observer));
				// Disposing never stops the fetch here, unlike UniRx, whose subscription cancels
				// the running download.
				return Disposable.Empty;
			});
		}

		static IEnumerator Fetch(string url, int version, IObserver<AssetBundle> observer)
		{
			var cached = Path.Combine(Application.persistentDataPath, "wwwcache", version + "_" + Path.GetFileName(new Uri(url).AbsolutePath));
			if (!File.Exists(cached))
			{
				var www = new WWW(url);
				yield return www;
				if (!string.IsNullOrEmpty(www.error))
				{
					observer.OnError(new Exception(www.error));
					yield break;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(cached));
				File.WriteAllBytes(cached, www.bytes);
			}
			observer.OnNext(AssetBundle.LoadFromFile(cached));
			observer.OnCompleted();
		}
	}
}
