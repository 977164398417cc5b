using System;
using System.Collections.Generic;
using SocketIO;
using UnityEngine;

namespace Clover
{
    /// <summary>
    /// 채팅 소켓 컴포넌트: one socket.io connection to the chat server, on its own object that
    /// lives across scenes. What the socket receives waits in a queue and is handed to the
    /// listeners (On) in Update, on the main thread; while suspended (the app paused) it keeps
    /// waiting there. A change of the connection is the last event handed in its frame. Raises
    /// "open", "close" and "error" of the connection itself, and whatever events the server sends.
    /// </summary>
    public class SSChatCompo
    {
        //!< 채팅 서버 주소
        public const string ServerUrl = "ws://api.chat.example/socket.io/?EIO=3&transport=websocket";

        SocketIOComponent mSocket = null;
        bool mConnected = false;
        bool mSuspended = false;

        readonly object mQueueLock = new object();
        readonly Queue<SocketIOEvent> mRecvQueue = new Queue<SocketIOEvent>();
        readonly Dictionary<string, List<Action<SocketIOEvent>>> mHandlers = new Dictionary<string, List<Action<SocketIOEvent>>>();

        public SocketIOComponent socket
        {
            get { return mSocket; }
        }

        //! "open"을 받은 뒤부터 "close"/"error" 또는 Close 전까지 true
        public bool IsConnected
        {
            get { return mConnected; }
        }

        public void Init()
        {
            if (mSocket != null)
                return;

            GameObject go = new GameObject("SSChatCompo");
            GameObject.DontDestroyOnLoad(go);
            mSocket = go.AddComponent<SocketIOComponent>();
            mSocket.url = ServerUrl;

            Listen("open");
            Listen("close");
            Listen("error");
        }

        //! 수신 큐를 메인 스레드에서 처리
        public void Update()
        {
            if (mSuspended)
                return;

            while (true)
            {
                SocketIOEvent e;
                lock (mQueueLock)
                {
                    if (mRecvQueue.Count == 0)
                        break;
                    e = mRecvQueue.Dequeue();
                }

                if (e.name == "open")
                    mConnected = true;
                else if (e.name == "close" || e.name == "error")
                    mConnected = false;

                List<Action<SocketIOEvent>> list;
                if (mHandlers.TryGetValue(e.name, out list))
                {
                    foreach (Action<SocketIOEvent> handler in list.ToArray())
                        handler(e);
                }

                // 연결 상태가 바뀌면 이번 프레임은 여기까지: the game acts on the change before
                // what came after it.
                if (e.name == "open" || e.name == "close" || e.name == "error")
                    break;
            }
        }

        public void Connect()
        {
            if (mSocket == null)
                Init();
            mSocket.Connect();
        }

        public void Close()
        {
            mConnected = false;
            if (mSocket != null)
                mSocket.Close();
        }

        public void OnDestroy()
        {
            Close();
            if (mSocket != null)
            {
                GameObject.Destroy(mSocket.gameObject);
                mSocket = null;
            }
            mHandlers.Clear();
            lock (mQueueLock)
            {
                mRecvQueue.Clear();
            }
        }

        public void SuspendThread()
        {
            mSuspended = true;
        }

        public void ResumeThread()
        {
            mSuspended = false;
        }

        public void Emit(string ev, JSONObject data)
        {
            if (mSocket != null)
                mSocket.Emit(ev, data);
        }

        public void On(string ev, Action<SocketIOEvent> handler)
        {
            Listen(ev);
            mHandlers[ev].Add(handler);
        }

        public void Off(string ev, Action<SocketIOEvent> handler)
        {
            List<Action<SocketIOEvent>> list;
            if (mHandlers.TryGetValue(ev, out list))
                list.Remove(handler);
        }

        //! 연결이 끊겼는데 모르고 있으면 다시 연결
        public void VerifyingConnection()
        {
            if (mSocket != null && !mSocket.IsConnected)
            {
                mConnected = false;
                mSocket.Connect();
            }
        }

        // The socket's listener for one event name: keeps what arrives for Update.
        void Listen(string ev)
        {
            if (mHandlers.ContainsKey(ev))
                return;
            mHandlers[ev] = new List<Action<SocketIOEvent>>();
            mSocket.On(ev, Enqueue);
        }

        void Enqueue(SocketIOEvent e)
        {
            lock (mQueueLock)
            {
                mRecvQueue.Enqueue(e);
            }
        }
    }
}
