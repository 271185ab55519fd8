/*
 * Checks that the first guard for a name claims uniqueness and passes arguments to its show
 * callback. Also checks that ShowApplication on a guard that has not claimed uniqueness throws.
 * The random name keeps the first test from meeting another instance.
 */
using System;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class SingleInstanceGuardTests
    {
        [Fact]
        public void FirstInstanceClaimsUniqueness()
        {
            string[] shown = null;
            string name = "ManagedCoreTests" + Guid.NewGuid().ToString("N");
            using (var guard = new SingleInstanceGuard(name, new string[0], args => shown = args, () => { }))
            {
                Assert.True(guard.CheckUniqueness());
                guard.ShowApplication(new[] { "--open", "file" });
                Assert.Equal(new[] { "--open", "file" }, shown);
            }
        }

        [Fact]
        public void ShowApplicationOutsideTheFirstInstanceThrows()
        {
            // CheckUniqueness is never called on this guard, so ShowApplication throws
            // SingleInstanceGuardException.
            using (var guard = new SingleInstanceGuard("ManagedCoreTestsOther", new string[0], args => { }, () => { }))
            {
                Assert.Throws<SingleInstanceGuardException>(() => guard.ShowApplication(new string[0]));
            }
        }
    }
}
