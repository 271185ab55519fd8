/*
 * Checks Status as a collection of items whose types combine into a flag union, where only error
 * items make IsOk false. Also covers the + operator, which copies when adding a Status and adds in
 * place when adding a StatusItem. The remaining tests cover turning errors into warnings, the
 * defaults of the first- and last-item getters, and the TraceMessage built from a Status.
 */
using System.Diagnostics;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class StatusTests
    {
        [Fact]
        public void ItemsSetTheFlagUnion()
        {
            var status = new Status();
            Assert.True(status.IsOk());
            status.AddDebugInfo("debug");
            status.AddWarning("warning");
            // The flags of one debug item and one warning item combine to 3.
            Assert.Equal(3, status.GetStatus());
            // Warning and debug items leave the status OK; only the error added next changes that.
            Assert.True(status.IsOk());
            status.AddError(ComponentType.NOT_DEFINED, 4, "error");
            Assert.True(status.HasError());
            Assert.False(status.IsOk());
            Assert.Equal("error", status.LastError.Message);
            // Reset removes every item, so the status is empty and its flags return to 0.
            status.Reset();
            Assert.True(status.IsEmpty());
            Assert.Equal(0, status.GetStatus());
        }

        [Fact]
        public void PlusCopiesWithStatusAndAddsInPlaceWithItem()
        {
            var left = new Status("left");
            left.AddWarning("w");
            var right = new Status("right");
            right.AddError("e");

            // Adding two statuses builds a new one with the left description and the items of
            // both, 2 in total, while left keeps only its warning.
            Status sum = left + right;
            Assert.NotSame(left, sum);
            Assert.False(left.HasError());
            Assert.True(sum.HasError());
            Assert.Equal("left", sum.Description);
            Assert.Equal(2, sum.StatusList.Count);

            // Adding a StatusItem changes left itself and returns it.
            Status same = left + new StatusItem(ComponentType.NOT_DEFINED, 1, "e2", StatusItem.StatusType.STATUS_ERROR);
            Assert.Same(left, same);
            Assert.True(left.HasError());

            var merged = new Status();
            // Add on an empty status takes over the description of the status added.
            merged.Add(right);
            Assert.Equal("right", merged.Description);
            Assert.True(merged.HasError());
        }

        [Fact]
        public void ErrorsAddedAsWarnings()
        {
            var source = new Status();
            source.AddError(ComponentType.NOT_DEFINED, 3, "failed");
            source.AddDebugInfo("info");
            var target = new Status();
            // The source's error becomes a warning that keeps its error code 3, and the debug item
            // stays a debug item.
            target.AddErrorsAsWarning(source);
            Assert.False(target.HasError());
            Assert.True(target.HasWarning());
            Assert.True(target.HasDebugInfo());
            Assert.Equal(3, target.GetFirstWarning().GetErrorCode());
        }

        [Fact]
        public void LastItemDefaultsWhereFirstItemIsNull()
        {
            var status = new Status();
            status.AddWarning("w");
            // With no error present, GetLastError returns a default item with no message and
            // component LIB_UNKNOWN, while GetFirstError returns null.
            StatusItem last = status.GetLastError();
            Assert.NotNull(last);
            Assert.Null(last.Message);
            Assert.Equal(ComponentType.LIB_UNKNOWN, last.GetComponent());
            Assert.Null(status.GetFirstError());
            Assert.Equal("w", status.GetFirstWarning().Message);
        }

        [Fact]
        public void TraceMessageCarriesErrorCodes()
        {
            var status = new Status("summary");
            status.AddError(ComponentType.NOT_DEFINED, 7, "broken");
            status.AddError("no code");
            status.AddWarning(ComponentType.NOT_DEFINED, 8, "warned");
            // The status description becomes the main message at the level of its worst item,
            // Error here, and each item becomes one detail line.
            TraceMessage message = TraceMessageCreator.CreateTraceMessage(status);
            Assert.Equal("summary", message.Message.Message);
            Assert.Equal(TraceLevel.Error, message.Message.Level);
            // Only the error with a code gets the "(error_code=7)" suffix; the uncoded error and
            // the warning with code 8 are shown without one.
            Assert.Equal("broken (error_code=7)", message.DetailMessageList[0].Message);
            Assert.Equal("no code", message.DetailMessageList[1].Message);
            Assert.Equal("warned", message.DetailMessageList[2].Message);
            Assert.Equal(TraceLevel.Warning, message.DetailMessageList[2].Level);
        }
    }
}
