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
            Assert.True(new CallDelivery { State = false, ValidTill = DateTime.Now.AddMinutes(-1) }.IsExpired);
            Assert.True(new CallDelivery { State = null, ValidTill = DateTime.Now.AddMinutes(-1) }.IsExpired);
            Assert.False(new CallDelivery { State = true, ValidTill = DateTime.Now.AddMinutes(-1) }.IsExpired);
            Assert.False(new CallDelivery { State = false, ValidTill = DateTime.Now.AddMinutes(5) }.IsExpired);
        }

        [Fact]
        public void CallDeliveryWarnsByCallOrDeliveryTime()
        {
            CallDelivery.WarningCallTime = TimeSpan.FromMinutes(15);
            CallDelivery.WarningDeliveryTime = TimeSpan.FromHours(1);
            DateTime in30Minutes = DateTime.Now.AddMinutes(30);

            // A call (no order) warns 15 minutes ahead, a delivery an hour ahead.
            Assert.False(new CallDelivery { State = false, ValidTill = in30Minutes }.IsWarning);
            Assert.True(new CallDelivery { State = false, OrderID = 5, ValidTill = in30Minutes }.IsWarning);
            Assert.True(new CallDelivery { State = false, ValidTill = DateTime.Now.AddMinutes(10) }.IsWarning);
            // Done or already expired rows do not warn.
            Assert.False(new CallDelivery { State = true, OrderID = 5, ValidTill = in30Minutes }.IsWarning);
            Assert.False(new CallDelivery { State = false, ValidTill = DateTime.Now.AddMinutes(-1) }.IsWarning);
        }

        [Fact]
        public void CallDeliveryCanBeDeletedOnlyWhenOpenAndOutsideAWayBill()
        {
            Assert.True(new CallDelivery { State = false }.CanDelete);
            Assert.False(new CallDelivery { State = true }.CanDelete);
            Assert.False(new CallDelivery { State = null }.CanDelete);
            Assert.False(new CallDelivery { State = false, WayBillID = 3 }.CanDelete);
        }

        [Fact]
        public void CustomLogEntryTakesItsTextsFromTheException()
        {
            var entry = new CustomLogEntry
            {
                MessageBrief = "brief",
                MessageFull = "full",
                Exception = new InvalidOperationException("outer", new ArgumentException("inner"))
            };

            Assert.Equal("outer", entry.MessageBrief);
            Assert.Contains("outer", entry.MessageFull);
            Assert.Contains(" Inner Exception: System.ArgumentException: inner", entry.MessageFull);

            entry.Exception = null;
            Assert.Equal("brief", entry.MessageBrief);
            Assert.Equal("full", entry.MessageFull);
        }
    }
}
