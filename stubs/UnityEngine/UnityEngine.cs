// Stand-in for the Unity engine (UnityEngine), which can't be had here: only the members that the
// SDK under src/ calls, plus RunCoroutines, which does the engine's frame loop for coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace UnityEngine
{
	public class MonoBehaviour
	{
		static readonly Queue<IEnumerator> waiting = new Queue<IEnumerator>();

		public GameObject gameObject { get; internal set; }

		/// <summary>
		/// Runs the coroutine up to its first yield, as the engine does; RunCoroutines resumes it.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			Step(routine);
		}

		/// <summary>
		/// No scene is kept here, so a destroyed object has nothing to release.
		/// </summary>
		public static void Destroy(GameObject obj)
		{
		}

		/// <summary>
		/// Not engine API: stands in for the engine's frame loop, resuming every waiting coroutine
		/// until none is left.
		/// </summary>
		public static void RunCoroutines()
		{
			while (waiting.Count > 0)
			{
				Step(waiting.Dequeue());
			}
		}

		static void Step(IEnumerator routine)
		{
			try
			{
				if (routine.MoveNext())
				{
					waiting.Enqueue(routine);
				}
			}
			catch (Exception e)
			{
				// The engine logs an exception thrown in a coroutine and stops that coroutine.
				Debug.LogError(e.ToString());
			}
		}
	}

	public class GameObject
	{
		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			T component = new T();
			component.gameObject = this;
			return component;
		}
	}

	/// <summary>
	/// A POST of the body with the given headers, done when the object is made.
	/// </summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

		public string error { get; private set; }
		public string text { get; private set; }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			text = "";
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				foreach (KeyValuePair<string, string> header in headers)
				{
					request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
				using (HttpResponseMessage response = client.Send(request))
				using (StreamReader reader = new StreamReader(response.Content.ReadAsStream()))
				{
					text = reader.ReadToEnd();
					if (!response.IsSuccessStatusCode)
					{
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public void Dispose()
		{
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}
	}
}
