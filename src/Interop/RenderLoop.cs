using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Microsoft.UltraCam.Core.Managed.Interop
{   
    /// <summary>
    /// Static loop that pumps Win32 messages on the calling thread and, when the queue is empty,
    /// calls every render handler.
    /// </summary>
    public static class RenderLoop
    {
        #region Interop

        [StructLayout(LayoutKind.Sequential)]
        private struct Message
        {
            public IntPtr handle;
            public UInt32 msg;
            public IntPtr wParam;
            public IntPtr lParam;
            public UInt32 time;
            public Point p;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct Point
        {
            /// <summary>
            /// These fields are two 64-bit longs, not 32-bit ints.
            /// </summary>
            long x;
            long y;
        }

        [DllImport("user32.dll")]
        static extern bool PeekMessage(out Message lpMsg, Int32 hwnd, Int32 wMsgFilterMin, Int32 wMsgFilterMax, UInt32 wRemoveMsg);

        [DllImport("user32.dll")]
        static extern bool TranslateMessage(out Message lpMsg);

        [DllImport("user32.dll")]
        static extern Int32 DispatchMessage(out Message lpMsg);

        /// <summary>
        /// Passed to PeekMessage so each peeked message is taken off the queue.
        /// </summary>
        static UInt32 PM_REMOVE = 0x0001;
        #endregion

        #region Public Properties

        public static bool UseRenderLoop { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Blocks the calling thread until IsStarted becomes false, which happens by removing the
        /// last handler, by SaveRenderEventsAndStop, or by setting IsStarted directly.
        /// </summary>
        public static void StartRendering()
        {
            if (UseRenderLoop == false)
            {
                throw new Exception("Static render loop not started.");
            }

            if (IsStarted == false)
            {
                IsStarted = true;

                // Pending messages are all dispatched before any render call. Render runs only on
                // a pass where the queue was empty.
                while (IsStarted == true)
                {
                    if (Peek() == true)
                    {
                        if (m_RenderEvents.Count > 0)
                        { 
                            DateTime currentTime = DateTime.Now;
                            // Ticks are counts of 100 ns since year 1, so dividing by 10,000,000
                            // gives seconds. For example, 15,000,000 ticks is 1.5 seconds.
                            double timeInSecond = (double)(currentTime.Ticks / 10000000.0);
                            // Handlers run on the loop thread, over a copy of the list, so a
                            // handler may add or remove Render handlers.
                            new List<Action<double>>(m_RenderEvents).ForEach(x => x(timeInSecond));
                        }
                        else
                        {
                            // Sleeping for 1 ms keeps the loop from spinning at full CPU while
                            // nothing is registered.
                            Thread.Sleep(1);
                        }
                    }
                }
            }
            else
            {
                throw new Exception("RenderLoop already started.");
            }
        }

        /// <summary>
        /// Register for a Render Event.  These events must have minimum latency
        /// </summary>
        public static event Action<double> Render
        {
            add
            {
                m_RenderEvents.Add(value);
            }
                    
            remove
            {
                m_RenderEvents.Remove(value);
                // Removing a handler can end the loop when the list becomes empty, unless
                // ManualStop is set.
                StopRendering();
            }
        }
 
        /// <summary>
        /// Method used to Save C# Render event and stop the render loop
        /// Used to go back to Legacy ID2D1Hwnd Render Engine
        /// Can be restart using "Continue" method
        /// </summary>
        public static void SaveRenderEventsAndStop()
        {
            // The saved list must be empty, so Continue has to run between two calls.
            if (m_SavedRenderEvents.Count != 0)
            {
                throw new Exception("SaveRenderEventsAndStop used twice without Continue.");
            }

            if (m_RenderEvents.Count != 0)
            {
               foreach (Action<double> item in m_RenderEvents)
               { 
                  m_SavedRenderEvents.Add(item);
               }
            }
            
            m_RenderEvents.Clear();
            
            IsStarted = false;
            // ManualStop is stored and cleared here, and Continue restores it.
            m_ManualStopStatus = ManualStop;
            ManualStop = false;
        }

        /// <summary>
        /// Method used to resume C# render event after going back to Legacy ID2D1Hwnd Render Engine
        /// Must be used with "SaveRenderEventsAndStop"
        /// </summary>
        public static void Continue()
        {
            ManualStop = m_ManualStopStatus;

            // Handlers added while stopped are dropped and replaced by the saved set.
            m_RenderEvents.Clear();

            if (m_SavedRenderEvents.Count > 0)
            {
                foreach (Action<double> item in m_SavedRenderEvents)
                {
                    m_RenderEvents.Add(item);
                }
            }

            m_SavedRenderEvents.Clear();

            // Continue then blocks in the loop like StartRendering, and throws if UseRenderLoop is
            // false or the loop is still marked started.
            StartRendering();
        }

        /// <summary>
        /// Gets or sets whether the render loop is running
        /// </summary>
        public static bool IsStarted { get; set; }

        /// <summary>
        /// If true the rendering does not stop when all render events are removed
        /// </summary>
        public static bool ManualStop { get; set; }

        #endregion

        #region Private Methods

        private static void StopRendering()
        {
            if (ManualStop == false)
            {
                if (m_RenderEvents.Count == 0)
                {
                    IsStarted = false;
                }
            }
        }

        /// <summary>
        /// Dispatches the next pending message, if any
        /// </summary>
        /// <returns>True if no message was pending, false otherwise</returns>
        private static bool Peek()
        {
            Message msg;
            // Peek the next message and remove it from the queue
            if (PeekMessage(out msg, 0, 0, 0, RenderLoop.PM_REMOVE))
            {
                TranslateMessage(out msg);
                DispatchMessage(out msg);
                return false;
            }
            return true;
        }

        #endregion

        #region Fields

        static bool m_ManualStopStatus;

        static List<Action<double>> m_RenderEvents = new List<Action<double>>();
        static List<Action<double>> m_SavedRenderEvents = new List<Action<double>>();

        #endregion
    }
}
