using System;
using System.Threading;
using System.Web;
using System.Web.UI;

namespace QualeLio.HelperClasses
{
/*************************************************************** 
 * Class AsyncProcess
 * Purpose: This class implements the Asynchronous Pages.
 * 
 **************************************************************/
	public class AsyncProcess : IAsyncResult
	{
		public delegate void WorkerThread(object state);

		private WorkerThread _workerThread;
		private WorkerThread _endThread;
		private WorkerThread _timeoutThread;
		private object _state;

		private Page _page;
		private AsyncCallback    _cb         = null;
		private bool             _isCompleted;
		private ManualResetEvent _callCompleteEvent = null;

		/// <summary>
		/// Registers the work as a page async task; it starts when the page runs its async tasks,
		/// not here.
		/// </summary>
		public AsyncProcess(Page page, WorkerThread workerThread, object state)
		{	
			_workerThread = workerThread;
			_page = page;

			page.RegisterAsyncTask(new PageAsyncTask(
				new BeginEventHandler(beginHandler), 
				new EndEventHandler  (endHandler), 
				new EndEventHandler  (timeoutHandler), 
				state));		

		}

		public AsyncProcess(Page page, WorkerThread workerThread, WorkerThread endThread, object state)
		{	
			_workerThread = workerThread;
			_page = page;
			_endThread = endThread;

			page.RegisterAsyncTask(new PageAsyncTask(
				new BeginEventHandler(beginHandler), 
				new EndEventHandler  (endHandler), 
				new EndEventHandler  (timeoutHandler), 
				state));		

		}


		public AsyncProcess(Page page, WorkerThread workerThread, WorkerThread endThread, WorkerThread timeoutThread, object state)
		{	
			_workerThread = workerThread;
			_page = page;
			_endThread = endThread;
            _timeoutThread = timeoutThread;

			page.RegisterAsyncTask(new PageAsyncTask(
				new BeginEventHandler(beginHandler), 
				new EndEventHandler  (endHandler), 
				new EndEventHandler  (timeoutHandler), 
				state));		

		}

		private IAsyncResult beginHandler(object sender, EventArgs e, AsyncCallback cb, object state)
		{
			// The callback and state are kept so the worker thread can signal the page when done.
			_cb     = cb;
			_state = state;
			
			ThreadStart workerThreadStart = new ThreadStart(this.InternalWorkerThread);
			// A dedicated thread is used rather than a pool thread, and it is not waited on here.
			Thread workerThread           = new Thread(workerThreadStart);
			workerThread.Name             = "AsyncProcessingThread";
			workerThread.Start();

			return this;
		}
		
		private void endHandler(IAsyncResult ar)
		{
			if (_endThread != null)
				_endThread(_state);
		}

		private void timeoutHandler(IAsyncResult ar)
		{
			if (_timeoutThread != null)
				_timeoutThread(_state);
		}
		
		/// <summary>
		/// CompleteRequest runs whether or not the work throws, so the page is always signalled.
		/// </summary>
		private void InternalWorkerThread()
		{
			try
			{
				_workerThread(_state);
			}
			catch (Exception)
			{
			}
			finally
			{
				CompleteRequest();
			}
		}

		internal void CompleteRequest()
		{
			// Completion is marked before the event is set, so a waiter woken by the event sees
			// IsCompleted true.
			_isCompleted = true;

			// use a thread safe block just in case some call asks
			// for the wait handle at the same time
			lock (this)
			{
				if (_callCompleteEvent != null)
					_callCompleteEvent.Set();
			}

			if (_cb != null)
				_cb(this);
		}


		public object AsyncState
		{
			get { return _state; }
		}

		public bool CompletedSynchronously
		{
			get { return false; }
		}

		public bool IsCompleted
		{
			get {return _isCompleted; }
		}

		/// <summary>
		/// The wait handle is created lazily under the same lock CompleteRequest uses; if
		/// completion already happened, the new event starts set.
		/// </summary>
		public WaitHandle AsyncWaitHandle
		{
			get
			{
				// use a thread safe block since this may
				// get called by multiple threads
				lock (this)
				{
					if (_callCompleteEvent == null)
						_callCompleteEvent = new ManualResetEvent(_isCompleted);
					return _callCompleteEvent;
				} // lock
			}
		}
	}
}
