/*
 * Holds three caller-supplied callbacks and calls two of them: Test1 passes the command "CAPS" and
 * -1 to GetData and shows the returned string, and Run passes two strings by reference to
 * SendData. When a callback is null, a message box is shown instead of a call.
 */
using System;
using System.Windows.Forms;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	public class Patrick
	{
		public GetDataCallback		GetData;
		public GetCasesCallback		GetCases;
		public SendDataCallback		SendData;

		public Patrick(GetDataCallback getDataCallBack, GetCasesCallback getCasesCallBack, SendDataCallback sendDataCallBack)
		{
			GetData = getDataCallBack;
			GetCases = getCasesCallBack;
			SendData = sendDataCallBack;
		}

		public void Test1()
		{
			string	MyReturnString = "";
			string data_command = "CAPS";

			try
			{ 
				// Test some calls.
				if(GetData != null)
				{
					GetData(ref data_command, -1, ref MyReturnString);
					
					MessageBox.Show(MyReturnString.ToString());
				}
				else
				{
					MessageBox.Show("C# Bad GetData");
			}
			} 
			catch (NullReferenceException e) 
			{
				MessageBox.Show(e.ToString());
			}
		}

		public void Run()
		{
			string command = "Data";
			string data = "Command";

			if (SendData != null)
			   SendData(ref data, ref command);
			else
				MessageBox.Show("SendData Null");
		}
	}
}
