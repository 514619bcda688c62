/*
 * Tests CasApM against a python3 scale script that prints a port name on its first output line and
 * takes one load line at a time on its input. xUnit builds a new instance per test, so each test
 * gets its own script process, opened device and Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PrileDex;
using QuaneRen.Devices;
using Xunit;

namespace Tests
{
	public class CasApMTests : IDisposable
	{
		private Process _scale = Process.Start(new ProcessStartInfo("python3", "../../../../stubs/scale.py") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
		private CasApM _casApM = new CasApM();
		private Port _port;
		private decimal _weight;

		public CasApMTests()
		{
			_casApM.WeightInputed += (sender, e) => _weight = e.Weight.Value;
			_port = new Port(PortType.GenericUnix, _scale.StandardOutput.ReadLine());
			_casApM.Open(_port);
		}

		public void Dispose()
		{
			_casApM.Close();
			_scale.StandardInput.Close();
		}

		/// <summary>
		/// Clearing _weight 500 ms after sending the load drops any earlier report, so only events
		/// in the following second count, and 0 means none arrived.
		/// </summary>
		private decimal Weigh(string load)
		{
			_scale.StandardInput.WriteLine(load);
			Thread.Sleep(500);
			_weight = 0;
			Thread.Sleep(1000);
			return _weight;
		}

		[Fact]
		public void OpenOnUnsupportedPortThrowsAndStaysClosed()
		{
			CasApM casApM = new CasApM();
			// PortType 99 is outside the enum, so Open must throw and leave the device closed.
			Assert.Throws<DeviceException>(() => casApM.Open(new Port((PortType) 99, 0)));
			Assert.False(casApM.IsOpened);
		}

		[Fact]
		public void SteadyLoadIsReportedInGrams()
		{
			// A steady load of 1.234 is expected back as 1234 grams.
			Assert.Equal(1234m, Weigh("S + 1.234"));
			File.WriteAllText(_port.ToString(), new string('\x11', 9));
			// A comma decimal separator is also accepted: 0,750 gives 750.
			Assert.Equal(750m, Weigh("S + 0,750"));
		}

		[Fact]
		public void UnsteadyNegativeOverloadAndZeroLoadsRaiseNothing()
		{
			// Each of these loads must raise no event, so Weigh returns the 0 it set.
			foreach (string load in new string[] { "U + 2.000", "S - 0.500", "S F 99.999", "S + 0.000" })
			{
				Assert.Equal(0m, Weigh(load));
			}
		}

		[Fact]
		public void CloseStopsReportsAndOpenReopens()
		{
			_casApM.Close();
			Assert.False(_casApM.IsOpened);
			Assert.Equal(0m, Weigh("S + 2.000"));
			_casApM.Open(_port);
			// Opening twice in a row must still leave a single working connection that reports the
			// next load.
			_casApM.Open(_port);
			Assert.Equal(2000m, Weigh("S + 2.000"));
		}
	}
}
