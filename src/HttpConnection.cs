/*
 * Runs one HTTP request at a time through Unity's WWW inside a coroutine, with an optional
 * timeout. GET and each POST overload record the URL and callback, mark the connection busy and
 * start internalLoad; a call made while busy is ignored. internalLoad builds the WWW from the post
 * body and waits on it. It then marks the request done and raises OnComplete followed by the
 * per-call callback. The result properties read the same WWW object.
 */
using UnityEngine;
using System.Text;
using System.Security;
using System.Collections;

[AddComponentMenu("GameFramework/Network/Http Connection")]
public class HttpConnection : MonoBehaviour
{
	public delegate void HttpEvent(HttpConnection http);

	private WWW m_Connection;
	/// <summary>
	/// The state is 0 before any request, 1 while a request runs and 2 once it has finished; isIdle
	/// is true for both 0 and 2.
	/// </summary>
	private int m_State;
	private float m_Timeout;
	private bool m_IsTimeout;
	/// <summary>
	/// This is the callback from the latest GET or POST, replaced on each new request, unlike the
	/// OnComplete event subscribers.
	/// </summary>
	private HttpEvent m_OnComplete;
	[SerializeField, Disable]
	private string m_URL;

	public event HttpEvent OnComplete;

	// Property: 连接URL
	public string url { get { return m_URL; } }

	// Property: 是否空闲
	public bool isIdle { get { return m_State != 1; } }

	// Property: 是否完成
	public bool isDone { get { return m_State == 2; } }

	// Property: 链接成功
	public bool isSuccess { get { return isDone && !isFailed; } }

	// Property: 链接失败
	public bool isFailed { get { return isDone && (isTimeout || !string.IsNullOrEmpty(m_Connection.error)); } }

	// Property: 请求超时
	public bool isTimeout { get { return m_IsTimeout; } }

	// Property: 二进制数据
	public byte[] bytes { get { return isSuccess ? m_Connection.bytes : null; } }

	// Property: 已载大小
	public int downloaded { get { return (m_Connection != null && !isTimeout) ? m_Connection.bytesDownloaded : 0; } }

	// property: 文本数据
	public string text { get { return isDone ? (isSuccess ? m_Connection.text : (!isTimeout) ? m_Connection.error : "HttpConnection Timeout...") : null; } }

	// property: 键值数据
	public JsonParse json { get { return isSuccess ? new JsonParse(m_Connection.text) : null; } }

	// Coroutine: 协同加载
	private IEnumerator internalLoad(string url, object post)
	{
		// The IDictionary overload of POST arrives here as UTF-8 bytes. Any other non-null body is
		// logged and then sent as a plain GET.
		if (post is WWWForm)
		{
			m_Connection = new WWW(url, (WWWForm)post);
		}
		else if (post is byte[])
		{
			m_Connection = new WWW(url, (byte[])post);
		}
		else
		{
			if (post != null)
			{
				Debug.LogError("HttpConnection Post Failed..." + post.GetType());
			}
			m_Connection = new WWW(url);
		}

		// A timeout of zero or less waits on WWW with no limit.
		if (m_Timeout <= 0)
		{
			yield return m_Connection;
		}
		else
		{
			yield return StartCoroutine(internalWWW(m_Connection));
		}

		m_State = 2;

		// The subscribed OnComplete event fires first, then the callback passed to the call.
		if (this.OnComplete != null)
		{
			this.OnComplete(this);
		}

		if (m_OnComplete != null)
		{
			m_OnComplete(this);
		}
	}

	// Coroutine: 协同等待
	private IEnumerator internalWWW(WWW www)
	{
		float requestTime = Time.time;

		while (!www.isDone)
		{
			if (Time.time - requestTime < m_Timeout)
			{
				yield return null;
			}
			else
			{
				// Disposing the WWW ends the wait. The caller then marks the request done, and
				// isFailed reports the timeout through m_IsTimeout.
				www.Dispose();
				// 超时: 链接时间到
				m_IsTimeout = true;
				break;
			}
		}

		yield return null;
	}

	// Method: 设置超时时间
	public void SetTimeout(float timeout)
	{
		m_Timeout = timeout;
	}

	// Method: 以GET方式载入URL地址
	public void GET(string url)
	{
		GET(url, null);
	}

	// Method: 以GET方式载入URL地址
	public void GET(string url, HttpEvent complete)
	{
		// A request can start from state 0 or 2, so a finished connection can be reused.
		if (m_State != 1)
		{
			m_State = 1;
			m_URL = url;
			m_IsTimeout = false;
			m_OnComplete = complete;
			StartCoroutine(internalLoad(url, null));
		}
	}

	// Method: 以POST方式载入URL地址
	public void POST(string url, WWWForm form)
	{
		POST(url, form, null);
	}

	// Method: 以POST方式载入URL地址
	public void POST(string url, WWWForm form, HttpEvent complete)
	{
		if (m_State != 1)
		{
			m_State = 1;
			m_URL = url;
			m_IsTimeout = false;
			m_OnComplete = complete;
			StartCoroutine(internalLoad(url, form));
		}
	}

	// Method: 以POST方式载入URL地址
	public void POST(string url, IDictionary json)
	{
		POST(url, json, null);
	}

	// Method: 以POST方式载入URL地址
	public void POST(string url, IDictionary json, HttpEvent complete)
	{
		if (m_State != 1)
		{
			m_State = 1;
			m_URL = url;
			m_IsTimeout = false;
			m_OnComplete = complete;

			byte[] bytes = Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(json));
			StartCoroutine(internalLoad(url, bytes));
		}
	}
}
