using System;
using System.ServiceModel;
using System.Threading;
using System.Runtime.Serialization;

namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>This tiny helper class is used in applications which should allow only a single instance to run at a time, i.e. ensures that an application is running only once.
    /// It can be used in silverlight rich-client applications (CFC, CLC, UCCAL) to signal the presence of such an instance (by showing the existing window) to a new instance trying to start.
    /// The behavior is to show the main window of the previously running application instance and terminate the application that attempted to start.</summary>
    /// <remarks>The class uses Windows Communication Foundation (WCF) to implement the behavior:
    /// http://msdn.microsoft.com/en-us/library/system.servicemodel.aspx
    /// </remarks>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true, UseSynchronizationContext = true)]
    public class SingleInstanceGuard : IDisposable, IWcfSingleInstance
    {
        #region CallbackHooks
        /// <summary>callback signature for a method that actually shows the main window</summary>
        public delegate void ShowApplicationCallback(string[] args);
        ShowApplicationCallback m_ShowAppCallback = null;

        /// <summary>callback signature for a method that terminates the application in the context of this application instance</summary>
        public delegate void TerminateApplicationCallback();
        TerminateApplicationCallback m_TerminateAppCallback = null;
        #endregion CallbackHooks

        /// <summary>C-tor</summary>
        /// <param name="applicationName">A name that uniquely identifies your application</param>
        /// <param name="commandLineArgs">Command line arguments received at application startup. Pass them here to allow new instances to pick it up</param>
        /// <param name="showCallback">A function with a single string array parameter that will be called in case this is the first instance</param>
        /// <param name="terminateCallback">A function that terminates the current application instance.Called in the context of an attempted new instance start.</param>
        public SingleInstanceGuard(string applicationName, string[] commandLineArgs, ShowApplicationCallback showCallback, TerminateApplicationCallback terminateCallback)
        {
            m_ShowAppCallback = showCallback;
            m_TerminateAppCallback = terminateCallback;
            m_MutexName = applicationName;
            m_Arguments = commandLineArgs;
        }

        /// <summary>hide default c-tor</summary>
        private SingleInstanceGuard()
        {
        }

        /// <summary>This one shows what the single instance guard does. It basically creates
        /// a named mutex that is checked for existence first. If the mutex already exists then this
        /// is a second instance , else a first one. In case of the second instance another WCF channel
        /// is created to talk to the firstone.It attempts to show the main window.
        /// </summary>
        /// <returns>True if this is the first unique application instance, else false</returns>
        public bool CheckUniqueness()
        {
            // This is reset first, so a failure in the Mutex constructor leaves the instance
            // counted as not first.
            m_IsFirstInstance = false;
            try
            {
                // The "Global\" prefix makes the mutex visible across all sessions on the machine,
                // so a start from another session is also detected. Because initiallyOwned is
                // true, only the creating call owns the mutex. m_IsFirstInstance comes back false
                // when the mutex already existed.
                m_Mutex = new Mutex(true, @"Global\" + m_MutexName, out m_IsFirstInstance);
                if (m_IsFirstInstance)
                {
                    ClaimUniqueness();
                }
                else
                {
                    NotifyUniqueInstance();
                }
            }
            catch (Exception exc)
            {
                throw new SingleInstanceGuardException("SingleInstanceGuard could not CheckUniqueness. Details :" + exc.Message);
            }
            return m_IsFirstInstance;
        }

        /// <summary>Shows the main window of the first instance of the application</summary>
        /// <param name="arguments">Command line arguments. Not used in current scenario but can be useful in more complex update scenarios</param>
        public void ShowApplication(string[] arguments)
        {
            // This is reached through WCF in the first instance. In any other instance it throws.
            if (m_IsFirstInstance)
            {
                try
                {
                    m_ShowAppCallback(arguments);
                }
                catch (Exception exc)
                {
                    throw new SingleInstanceGuardException("SingleInstanceGuard encountered a problem. Details :" + exc.Message);
                }
            }
            else
            {
                throw new SingleInstanceGuardException("ShowApplication was called in the wrong context.");
            }
        }

        /// <summary>Starts a WCF service host for named pipes</summary>
        private void ClaimUniqueness()
        {
            string address = "net.pipe://localhost/IWcfSingleInstance" + m_MutexName;
            try
            {
                // A ServiceHost built around an existing object needs InstanceContextMode.Single,
                // which the ServiceBehavior attribute sets, and every remote call then reaches
                // this object. With UseSynchronizationContext, calls are dispatched on the
                // synchronization context that is current when Open runs, such as the UI thread.
                m_ServiceHost = new ServiceHost(this);
                m_ServiceHost.AddServiceEndpoint(typeof(IWcfSingleInstance), new NetNamedPipeBinding(), address);
                m_ServiceHost.Open();
            }
            catch (Exception exc)
            {
                throw new SingleInstanceGuardException("Could not ClaimUniqueness. Details: " + exc.Message);
            }
        }

        ServiceHost m_ServiceHost = null;


        /// <summary>notifies the first instance and then terminate self</summary>
        private void NotifyUniqueInstance()
        {
            string address = "net.pipe://localhost/IWcfSingleInstance" + m_MutexName;
            try
            {
                var factory = new ChannelFactory<IWcfSingleInstance>(new NetNamedPipeBinding(), address);
                IWcfSingleInstance singleInstance = factory.CreateChannel();
                // This runs ShowApplication inside the first instance.
                // IncludeExceptionDetailInFaults lets a failure there come back here as a fault,
                // which the catch below wraps.
                singleInstance.ShowApplication(m_Arguments);
                factory.Close();
            }
            catch (Exception exc)
            {
                throw new SingleInstanceGuardException("Could not NotifyUniqueInstance. Details: " + exc.Message);
            }
            // Terminate is called only after the first instance was reached. If notifying fails,
            // the exception propagates and this instance keeps running unless the caller ends it.
            m_TerminateAppCallback();
        }


        #region IDisposable Members
        private bool disposed = false;

        /// <summary>explicit destructor</summary>
        protected virtual void Dispose(bool disposeManagedResources)
        {
            if (!this.disposed)
            {
                if (m_ServiceHost != null)
                {
                    // The host is closed before the mutex, so the pipe address is already free
                    // when another start can own the mutex and open its own host at the same
                    // address.
                    m_ServiceHost.Close();
                }
                if (m_Mutex != null)
                {
                    m_Mutex.Close();
                }
                disposed = true;
            }
        }


        /// <summary>IDisposabel.Dispose</summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Stops the finalizer from running Dispose a second time.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>D-tor</summary>
        ~SingleInstanceGuard()
        {
            Dispose(false);
        }
        #endregion

        #region Members
        /// <summary>guard is first instance pass yes</summary>
        private bool m_IsFirstInstance = false;

        /// <summary>singular part of this type</summary>
        private Mutex m_Mutex = null;

        /// <summary>name of the mutex collection</summary>
        private string m_MutexName;

        /// <summary>command line arguments</summary>
        private string[] m_Arguments = null;
        #endregion

    }

    /// <summary>custom exception class for single instance guard</summary>
    [Serializable]
    public class SingleInstanceGuardException : Exception
    {
        /// <summary>default ctor</summary>
        public SingleInstanceGuardException() : base() { }

        /// <summary>ctor acceptnign message argument</summary>
        public SingleInstanceGuardException(string message) : base(message) { }

        /// <summary>ctor acceptnign message argument</summary>
        public SingleInstanceGuardException(string message, Exception innerEx) : base(message, innerEx) { }

        /// <summary>protect des ctor</summary>
        protected SingleInstanceGuardException(System.Runtime.Serialization.SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
