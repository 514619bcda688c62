/*
 * Polls a scale over a serial port from a background thread and raises WeightInputed for each
 * nonzero reading. Open checks the port type against PortTypes, stops any running poller, opens
 * the port at 9600 baud and starts the thread. Close shuts the port, then aborts and joins the
 * thread. The thread uses the _serialPort that Open creates, so polling runs only after Open. The
 * device exposes no configurable parameters.
 */
using System;
using System.Globalization;
using System.Threading;
using System.IO.Ports;
using System.Collections.Generic;

using QuaneRen.Globals;
using QuaneRen.Globals.Units;
using QuaneRen.Devices;
using QuaneRen.Devices.Scales;

namespace PrileDex
{
	public class CasApM: IScaleInput, IDevice
	{
		private SerialPort _serialPort;
		private bool _isOpen = false;
		private Thread _scaleThread;
	
		public void Open(Port port)
		{
			if (!IsPortSupported(port.Type))
			{
				throw new DeviceException("Некорректный тип порта..");
			}
			
			// Reopening while a poller exists closes the old port and thread first, so only one
			// thread reads the port.
			if (_scaleThread != null)
			{
				Close();
			}
			
			_serialPort = new SerialPort(port.ToString(), 9600) { NewLine = "\n" };
			_serialPort.Open();
			
			_scaleThread = new Thread(ThreadFunction) { IsBackground = true };
			_scaleThread.Start();
			
			_isOpen = true;
		}

		public void Close()
		{
     	    _serialPort.Close();
			
			if (_scaleThread != null)
			{
				if (_scaleThread.IsAlive)
				{
					// Abort raises ThreadAbortException in ThreadFunction, where the outer catch
					// swallows it; Join then waits for the thread to finish.
					_scaleThread.Abort();
					_scaleThread.Join();
				}
				
				_scaleThread = null;
			}

			_isOpen = false;
		}
		
		public Parameter[] GetParameters(PortType portType)
		{
			return this.Parameters;
		}
		
		public Parameter[] GetDefaultParameters(PortType portType)
		{
			return GetParameters(portType);
		}
		
		public bool IsPortSupported(PortType portType)
		{
			foreach (PortType pt in this.PortTypes)
			{
				if (pt == portType)
				{
					return true;
				}
			}
			
			return false;
		}
		
		#region Properties
		
		public string DeviceName
		{
			get { return "cas_ap_m"; }
		}
		
		public string DeviceFriendlyName
		{
			get { return "CAS AP ver. M"; }
		}
		
		public Port DefaultPort
		{
			get
			{
				// Port number 0 on Unix and 1 on every other platform.
				return new Port(PortType.ComPort, Environment.OSVersion.Platform == PlatformID.Unix ? 0 : 1);
			}
		}
		
		public PortType[] PortTypes
		{
			get
			{
				List<PortType> portTypes = new List<PortType> { PortType.ComPort };
				
				if (Environment.OSVersion.Platform == PlatformID.Unix)
				{
					portTypes.Add(PortType.GenericUnix);
				}
				
				return portTypes.ToArray();
			}
		}
		
		public Parameter[] Parameters
		{
			// Always returns an empty array, and the setter discards values, so GetParameters and
			// GetDefaultParameters also return an empty array.
			get { return new Parameter[0]; }
			set {}
		}
		
		public bool IsOpened
		{
			get { return _isOpen; }
		}
		
		#endregion
		
		#region Weight Input
		
		public event WeightInputedEventHandler WeightInputed;
		
		protected void OnWeightInputed(Quantity weight)
		{
			if (WeightInputed != null)
	        {
				WeightInputed(this, new WeightInputedEventArgs(weight));
			}
		}
		
		protected void ThreadFunction()
		{
			try
			{
				while (true)
				{
					try
					{
						byte[] req = { 0x05, 0x11 };
						char[] answer = new char[100];
						
						 _serialPort.Write(req, 0, req.Length);
						 Thread.Sleep(100);
						 // Reads only what has arrived after the 100 ms wait, capped at the buffer
						 // size; slots of answer left unfilled stay '\0'.
						 _serialPort.Read(answer, 0, Math.Min(_serialPort.BytesToRead, answer.Length));
						 string scaleAnswer = new string(answer);

						 if (scaleAnswer.Length < 14)
						 {
						 	continue;
						 }
						 
						 // A reply needs 0x01 at index 1 and 0x02 at index 2; otherwise the
						 // reading is dropped.
						 if (scaleAnswer[1] != 0x01 || scaleAnswer[2] != 0x02)
						 {
						 	continue;
						 }
						 
						 if (scaleAnswer[3] == 'U')
						 {
						 	continue;
						 }
						
						 if (scaleAnswer[4] == '-')
						 {
						 	continue;
						 }
						 
						 if (scaleAnswer[4] == 'F')
						 {
						 	continue;
						 }
						
						 // Takes six characters from index 5, turns a comma into a dot, parses
						 // them with the invariant culture and scales by 1000: "12,345" gives
						 // 12.345 and a weight of 12345.
						 uint weight = (uint) (Convert.ToDecimal(scaleAnswer.Substring(5, 6).Replace(',', '.'), CultureInfo.InvariantCulture) * 1000);
						 
						 // Zero readings raise no event.
						 if (weight != 0)
						 {
						 	OnWeightInputed(new Quantity(weight, Quantity.QuantityTypes.Weight));
						 }
					}
					catch (Exception exc)
					{
						// A failure in one pass is logged, and polling resumes after the sleep in
						// finally.
						Log.Write(exc, this);
					}
					finally
					{
						Thread.Sleep(100);
					}
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception exc)
			{
				Log.Write(exc, this);
			}
		}
		#endregion
	}
}
