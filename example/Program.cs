/*
 * Opens a CasApM scale on the Unix port named by the first argument, or on its default port,
 * prints each reported weight in grams, and closes on Enter.
 */
using System;
using PrileDex;
using QuaneRen.Devices;
using QuaneRen.Devices.Scales;

namespace Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			IDevice device = new CasApM();
			((IScaleInput) device).WeightInputed += (sender, e) => Console.WriteLine(e.Weight.Value + " g");
			Port port = args.Length > 0 ? new Port(PortType.GenericUnix, args[0]) : device.DefaultPort;
			device.Open(port);
			Console.WriteLine(device.DeviceFriendlyName + " on " + port);
			Console.ReadLine();
			device.Close();
		}
	}
}
