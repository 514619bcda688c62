// Stand-in for the QuaneRen host program's device API.
using System;
using QuaneRen.Globals.Units;

namespace QuaneRen.Globals
{
	public static class Log
	{
		public static void Write(Exception exc, object sender)
		{
			Console.Error.WriteLine(sender + ": " + exc.Message);
		}
	}
}

namespace QuaneRen.Globals.Units
{
	public class Quantity
	{
		public enum QuantityTypes
		{
			Weight
		}

		public Quantity(decimal value, QuantityTypes type)
		{
			Value = value;
		}

		public decimal Value { get; private set; }
	}
}

namespace QuaneRen.Devices
{
	public enum PortType
	{
		ComPort,
		GenericUnix
	}

	public class Port
	{
		private string _name;

		public Port(PortType type, int number) : this(type, (Environment.OSVersion.Platform == PlatformID.Unix ? "/dev/ttyS" : "COM") + number)
		{
		}

		public Port(PortType type, string name)
		{
			Type = type;
			_name = name;
		}

		public PortType Type { get; private set; }

		public override string ToString()
		{
			return _name;
		}
	}

	public class Parameter
	{
	}

	public class DeviceException : Exception
	{
		public DeviceException(string message) : base(message)
		{
		}
	}

	public interface IDevice
	{
		void Open(Port port);
		void Close();
		Parameter[] GetParameters(PortType portType);
		Parameter[] GetDefaultParameters(PortType portType);
		bool IsPortSupported(PortType portType);
		string DeviceName { get; }
		string DeviceFriendlyName { get; }
		Port DefaultPort { get; }
		PortType[] PortTypes { get; }
		Parameter[] Parameters { get; set; }
		bool IsOpened { get; }
	}
}

namespace QuaneRen.Devices.Scales
{
	public delegate void WeightInputedEventHandler(object sender, WeightInputedEventArgs e);

	public interface IScaleInput
	{
		event WeightInputedEventHandler WeightInputed;
	}

	public class WeightInputedEventArgs : EventArgs
	{
		public WeightInputedEventArgs(Quantity weight)
		{
			Weight = weight;
		}

		public Quantity Weight { get; private set; }
	}
}
