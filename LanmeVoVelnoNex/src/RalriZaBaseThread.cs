/*
 * Abstract worker that runs DoWork on a new thread, wrapped by the DoBeforeWork and DoAfterWork
 * hooks. Stopping is cooperative: Stop only raises a flag, and DoWork must poll CanRun or NeedExit
 * to leave. IsRunning turns true in Start and false only after DoAfterWork returns.
 */
using System;
using System.Threading;

namespace LanmeVo.VelnoNex

{
    public abstract class RalriZaBaseThread
    {
        /// <summary>
        /// Volatile so a flag written by one thread is seen by the worker's polling loop.
        /// </summary>
        private volatile bool FNeedExit;
        private volatile bool FIsRunning;
        private Int32 FThreadID;

        

        protected abstract void DoWork();

        public Boolean IsRunning
        {
            get { 
                return FIsRunning; 
            }
        }

        public Int32 ThreadID
        {
            get { 
                return FThreadID; 
            }
        }

        protected Boolean CanRun
        {
            get { 
                return !FNeedExit; 
            }
        }

        protected Boolean NeedExit {
            get {
                return FNeedExit;
            }
        }

        public void Stop(  ) {
            FNeedExit = true;
        }

        /// <summary>
        /// Blocks the caller, sleeping aCheckInterval ms between checks, until the worker leaves
        /// DoWrapper. It returns only if DoWork honours the flag.
        /// </summary>
        public void StopWithWaiting(Int32 aCheckInterval) {
            FNeedExit = true;

            while (IsRunning) {
                Thread.Sleep(aCheckInterval);
            }
        }

        public void Start() {
            FNeedExit = false;
            // Set before the thread starts, so IsRunning is already true when Start returns.
            FIsRunning = true;
            Thread LThread = new Thread(DoWorkWrapper);
            LThread.Start();
            FThreadID = LThread.ManagedThreadId;
        }

        private void DoWorkWrapper() {
            DoBeforeWork();

            DoWork();

            DoAfterWork();
            FIsRunning = false;
        }

        protected virtual void DoBeforeWork() {
            
        }

        protected virtual void DoAfterWork() {

        }


        
    }
}
