using System;
using Xunit;
namespace NntpApp.Tests {
	public class SmokeTests {
		[Fact]
		public void MinPicksEarlier() {
			Assert.Equal(new DateTime(2000,1,1), NntpApp.util.DateUtil.Min(new DateTime(2001,1,1), new DateTime(2000,1,1)));
		}
	}
}
