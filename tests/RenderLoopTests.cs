/*
 * Runs RenderLoop's static loop on the test thread. StartRendering calls each Render handler with
 * a time value until IsStarted is cleared or no handler remains, and it throws when UseRenderLoop
 * is off. Because the loop state is static, each test sets UseRenderLoop itself and takes its
 * handlers off again.
 */
using System;
using System.Collections.Generic;
using Microsoft.UltraCam.Core.Managed.Interop;
using Xunit;

namespace ManagedCore.Tests
{
    public class RenderLoopTests
    {
        [Fact]
        public void CallsRenderHandlersUntilStopped()
        {
            var times = new List<double>();
            Action<double> render = time =>
            {
                times.Add(time);
                if (times.Count == 3)
                {
                    // Clearing IsStarted from inside the handler is what ends StartRendering after
                    // the third call.
                    RenderLoop.IsStarted = false;
                }
            };
            RenderLoop.UseRenderLoop = true;
            RenderLoop.Render += render;
            try
            {
                RenderLoop.StartRendering();
            }
            finally
            {
                // Removed in finally so the static event does not keep this handler for later
                // tests.
                RenderLoop.Render -= render;
            }
            Assert.Equal(3, times.Count);
            Assert.True(times[0] <= times[1] && times[1] <= times[2]);
            // DateTime ticks divided by 1e7 give seconds, so the first time value must lie within
            // the last 60 seconds on that scale.
            Assert.InRange(times[0], DateTime.Now.Ticks / 1e7 - 60, DateTime.Now.Ticks / 1e7);
        }

        [Fact]
        public void HandlerThatRemovesItselfEndsTheLoop()
        {
            Action<double> once = null;
            // The handler removes itself on its first call, which leaves no handlers and ends the
            // loop with IsStarted false.
            once = time => RenderLoop.Render -= once;
            RenderLoop.UseRenderLoop = true;
            RenderLoop.Render += once;
            RenderLoop.StartRendering();
            Assert.False(RenderLoop.IsStarted);
        }

        [Fact]
        public void StartWithoutRenderLoopThrows()
        {
            RenderLoop.UseRenderLoop = false;
            Assert.Throws<Exception>(() => RenderLoop.StartRendering());
        }
    }
}
