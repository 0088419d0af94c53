// Stand-in for Unity's WWW and WWWForm: real HTTP through one static HttpClient, asynchronous (the request
// runs in the background; isDone turns true when it has finished). GET, or POST of a WWWForm or raw bytes;
// a `file://` URL reads the file. A WWW is a CustomYieldInstruction, so a coroutine can yield it until done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_Done;
		byte[] m_Bytes;
		string m_Error;

		public WWW(string url) { Start(url, null, null); }

		public WWW(string url, WWWForm form) { Start(url, form.data, form.headers); }

		// Raw bytes are posted as a form body, as Unity does with no headers given.
		public WWW(string url, byte[] postData)
		{
			Start(url, postData ?? new byte[0], new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } });
		}

		public bool isDone { get { return m_Done; } }
		public override bool keepWaiting { get { return !m_Done; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public int bytesDownloaded { get { return m_Done && m_Bytes != null ? m_Bytes.Length : 0; } }

		void Start(string url, byte[] post, Dictionary<string, string> headers)
		{
			Task.Run(async () =>
			{
				try
				{
					if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					{
						string path = new Uri(url).LocalPath;
						if (File.Exists(path)) m_Bytes = await File.ReadAllBytesAsync(path, m_Cancel.Token);
						else m_Error = "Couldn't open file " + path;
						return;
					}
					using (HttpRequestMessage request = new HttpRequestMessage(post != null ? HttpMethod.Post : HttpMethod.Get, url))
					{
						if (post != null)
						{
							request.Content = new ByteArrayContent(post);
							foreach (KeyValuePair<string, string> it in headers)
							{
								if (!request.Headers.TryAddWithoutValidation(it.Key, it.Value)) request.Content.Headers.TryAddWithoutValidation(it.Key, it.Value);
							}
						}
						using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token))
						{
							m_Bytes = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token);
							if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
				catch (Exception e)
				{
					m_Error = m_Cancel.IsCancellationRequested ? "Request aborted" : e.Message;
				}
				finally
				{
					m_Done = true;
				}
			});
		}

		// Aborts a request still running.
		public void Dispose() { m_Cancel.Cancel(); }
	}

	// The game passes a form on to WWW but adds no fields to one: its body is empty.
	public sealed class WWWForm
	{
		public byte[] data { get { return new byte[0]; } }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}
