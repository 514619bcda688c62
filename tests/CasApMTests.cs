using PrileDex;
using QuaneRen.Devices;
using Xunit;

namespace Tests
{
	public class CasApMTests
	{
		[Fact]
		public void OpenOnUnsupportedPortThrowsAndStaysClosed()
		{
			CasApM casApM = new CasApM();
			Assert.Throws<DeviceException>(() => casApM.Open(new Port((PortType) 99, 0)));
			Assert.False(casApM.IsOpened);
		}
	}
}
