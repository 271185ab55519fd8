using System;

namespace Microsoft.UltraCam.Core.Managed
   {
   /// <summary>
   /// Base that runs CleanUp once, from Dispose or else from the finalizer.
   /// </summary>
   public class Disposable : IDisposable
      {
      bool m_Disposed = false;

      ~Disposable()
         {
         // The finalizer does not check m_Disposed; SuppressFinalize in Dispose keeps it from
         // running a second time.
         CleanUp();
         }

      public void Dispose()
         {
         lock (this)                                // prevent multiple calls to CleanUp below (race condition)
            {
            if (!m_Disposed)
               {
               CleanUp();
               m_Disposed = true;

               // Take yourself off the FinalizeQueue to prevent finalization code for this object
               // from executing a second time.
               GC.SuppressFinalize(this);
               }
            }
         }

      /// <summary>
      /// May run on the finalizer thread, where other managed objects may already be finalized.
      /// </summary>
      protected virtual void CleanUp()
         {
         // Individual cleanup/destruction functionality must be implemented in derived classes
         }

      public bool Disposed
         {
         get { lock (this) { return m_Disposed; } }
         }
      }
   }
