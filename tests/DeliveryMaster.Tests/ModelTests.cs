/*
 * Checks the flags that CallDelivery works out for itself, and the message texts of
 * CustomLogEntry. Each test builds objects with initialisers at the edge cases and asserts the
 * flag. CallDelivery's flags depend on State, ValidTill against DateTime.Now, OrderID, WayBillID
 * and the linked Order. They also read the statics WarningCallTime, WarningDeliveryTime and
 * IsCentralBranch, which every instance shares, so a test sets these before reading a flag.
 */
using System;
using DeliveryMaster.DataModel;
using Xunit;

namespace DeliveryMaster.Tests
{
    public class ModelTests
    {
        [Fact]
        public void CallDeliveryIsExpiredOnlyWhenOpenAndPastValidTill()
        {
            // State false counts as open, and one minute past ValidTill is enough to expire.
            Assert.True(new CallDelivery { State = false, ValidTill = DateTime.Now.AddMinutes(-1) }.IsExpired);
            // A null State is treated like false here, so it also expires.
            Assert.True(new CallDelivery { State = null, ValidTill = DateTime.Now.AddMinutes(-1) }.IsExpired);
            // A done row (State true) does not expire, even past its ValidTill.
            Assert.False(new CallDelivery { State = true, ValidTill = DateTime.Now.AddMinutes(-1) }.IsExpired);
            Assert.False(new CallDelivery { State = false, ValidTill = DateTime.Now.AddMinutes(5) }.IsExpired);
        }

        [Fact]
        public void CallDeliveryWarnsByCallOrDeliveryTime()
        {
            // These statics hold for every CallDelivery, so IsWarning depends on them being set
            // first.
            CallDelivery.WarningCallTime = TimeSpan.FromMinutes(15);
            CallDelivery.WarningDeliveryTime = TimeSpan.FromHours(1);
            DateTime in30Minutes = DateTime.Now.AddMinutes(30);

            // A call (no order) warns 15 minutes ahead, a delivery an hour ahead.
            Assert.False(new CallDelivery { State = false, ValidTill = in30Minutes }.IsWarning);
            // Setting OrderID makes the row a delivery, so 30 minutes falls inside the one-hour
            // window.
            Assert.True(new CallDelivery { State = false, OrderID = 5, ValidTill = in30Minutes }.IsWarning);
            // Ten minutes left is inside the 15-minute window that a plain call uses.
            Assert.True(new CallDelivery { State = false, ValidTill = DateTime.Now.AddMinutes(10) }.IsWarning);
            // Done or already expired rows do not warn.
            Assert.False(new CallDelivery { State = true, OrderID = 5, ValidTill = in30Minutes }.IsWarning);
            // An expired row is not counted as warning, even though its time is short.
            Assert.False(new CallDelivery { State = false, ValidTill = DateTime.Now.AddMinutes(-1) }.IsWarning);
        }

        [Fact]
        public void CallDeliveryCanBeDeletedOnlyWhenOpenAndOutsideAWayBill()
        {
            // Unlike IsExpired, CanDelete needs State to be exactly false.
            Assert.True(new CallDelivery { State = false }.CanDelete);
            Assert.False(new CallDelivery { State = true }.CanDelete);
            // A null State blocks deletion, although it counts as open for expiry.
            Assert.False(new CallDelivery { State = null }.CanDelete);
            // Any WayBillID blocks deletion, even when the row is open.
            Assert.False(new CallDelivery { State = false, WayBillID = 3 }.CanDelete);
        }

        [Fact]
        public void CallDeliveryOfAnotherBranchOrderIsCollapsed()
        {
            // The central branch shows every row, so it is switched off before the collapsed case.
            CallDelivery.IsCentralBranch = false;
            var order = new Order { ID = 7, BranchID = 3, ShowAlways = false };
            // UniqueID 5000012: made in branch 5 for an order of branch 3.
            var foreign = new CallDelivery { ID = 12, UniqueID = 5000012, OrderID = 7, ToBranch = 3, SrcUniqueID = 3000012 };
            // Order is linked after construction, and IsCollapsed reads its ShowAlways and
            // BranchID.
            foreign.Order = order;
            Assert.True(foreign.IsCollapsed);

            // Shown when the order is shown always, at the central branch, or for the order's branch.
            order.ShowAlways = true;
            Assert.False(foreign.IsCollapsed);
            order.ShowAlways = false;
            CallDelivery.IsCentralBranch = true;
            Assert.False(foreign.IsCollapsed);
            CallDelivery.IsCentralBranch = false;
            // This row differs from the foreign one only in its UniqueID and SrcUniqueID, which
            // both start with the order's branch 3.
            var own = new CallDelivery { ID = 13, UniqueID = 3000013, OrderID = 7, ToBranch = 3, SrcUniqueID = 3000013 };
            own.Order = order;
            Assert.False(own.IsCollapsed);
            // Not yet numbered by the store.
            Assert.False(new CallDelivery { UniqueID = 0, OrderID = 7 }.IsCollapsed);
        }

        [Fact]
        public void CustomLogEntryTakesItsTextsFromTheException()
        {
            // The stored texts are given before Exception, to show that the exception's texts then
            // win.
            var entry = new CustomLogEntry
            {
                MessageBrief = "brief",
                MessageFull = "full",
                Exception = new InvalidOperationException("outer", new ArgumentException("inner"))
            };

            // MessageBrief is only the outer exception's message, without the inner one.
            Assert.Equal("outer", entry.MessageBrief);
            Assert.Contains("outer", entry.MessageFull);
            // The inner exception follows in MessageFull as its full type name and message.
            Assert.Contains(" Inner Exception: System.ArgumentException: inner", entry.MessageFull);

            // Clearing the exception brings back the stored texts, so they were kept and not
            // overwritten.
            entry.Exception = null;
            Assert.Equal("brief", entry.MessageBrief);
            Assert.Equal("full", entry.MessageFull);
        }
    }
}
