using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using Xunit;

public class ExceptionCatcherTests : IDisposable
{
    /// <summary>Takes the crash-log requests in place of HTTPS.</summary>
    private class Recorder : IWebRequestCreate
    {
        public readonly List<Uri> m_lstSent = new List<Uri>();
        public WebRequest Create(Uri uri) => new Request(this, uri);
    }

    private class Request : WebRequest
    {
        private readonly Recorder m_pRecorder;
        private readonly Uri m_pUri;
        public Request(Recorder pRecorder, Uri pUri) { m_pRecorder = pRecorder; m_pUri = pUri; }
        public override Uri RequestUri => m_pUri;
        public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
        {
            m_pRecorder.m_lstSent.Add(m_pUri);
            // No response object is produced; the tests read only the recorded Uri.
            return null;
        }
    }

    private static readonly Recorder s_pRecorder = new Recorder();

    /// <summary>
    /// RegisterPrefix is process-wide, so the static constructor registers once and the constructor
    /// only clears the list.
    /// </summary>
    static ExceptionCatcherTests() => WebRequest.RegisterPrefix("https://", s_pRecorder);

    private readonly ExceptionCatcher m_pCatcher;

    public ExceptionCatcherTests()
    {
        s_pRecorder.m_lstSent.Clear();
        m_pCatcher = ExceptionCatcher.Instance;
    }

    public void Dispose() => TestScene.Destroy(m_pCatcher.gameObject);

    [Fact]
    public void AnErrorLogSendsOneCrashLog_WithTheMessageUrlEncoded()
    {
        Debug.Log("not an error");
        Debug.LogWarning("not an error either");
        Debug.LogError("boom & bust");

        Uri pSent = Assert.Single(s_pRecorder.m_lstSent);
        // The message is followed by " : " and then form-encoded: each space becomes '+', '&'
        // becomes %26 and ':' becomes %3a. The text after the colon is not checked.
        Assert.Contains("message=boom+%26+bust+%3a+", pSent.OriginalString);
    }

    [Fact]
    public void AMessageAmongTheLastFiveIsNotSentAgain()
    {
        Debug.LogError("m0");
        Debug.LogError("m0");
        Assert.Single(s_pRecorder.m_lstSent);

        for (int i = 1; i <= 4; ++i)
            Debug.LogError("m" + i);
        Debug.LogError("m0");
        // The second m0 is still among the last five (m0 to m4), so it is not sent again and the
        // count stays at 5.
        Assert.Equal(5, s_pRecorder.m_lstSent.Count);

        Debug.LogError("m5"); // the oldest, m1, is forgotten; m0 was refreshed
        Debug.LogError("m0");
        Assert.Equal(6, s_pRecorder.m_lstSent.Count);
        // m1 was dropped from the last five when m5 arrived, so it is sent again, which makes 7.
        Debug.LogError("m1");
        Assert.Equal(7, s_pRecorder.m_lstSent.Count);
    }
}
