using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AddressBookNamespace
{
	public partial class ViewInList
	{
		/// <summary>
		/// Hands a service and the number it concerns to the host.
		/// </summary>
		private unsafe void CallService(string service, string number)
		{
			PLUGINLINK.CallServiceFunc callService = (PLUGINLINK.CallServiceFunc)Marshal.GetDelegateForFunctionPointer(Loader.pLink->CallService, typeof(PLUGINLINK.CallServiceFunc));
			IntPtr numberPtr = Marshal.StringToHGlobalUni(number);
			try
			{
				callService(service, numberPtr, IntPtr.Zero);
			}
			finally
			{
				Marshal.FreeHGlobal(numberPtr);
			}
		}

		private void Call(string number, int isVideo)
		{
			CallService(isVideo == 1 ? "VideoCall" : "Call", number);
		}

		/// <summary>
		/// Sends an SMS to the default phone where it takes SMS, else to the first phone that does.
		/// </summary>
		private void smsPic_MouseDown(object sender, MouseEventArgs e)
		{
			Phone to = null;

			Select();
			if (!con.canSms)
				return;

			foreach (Phone phone in con.phones)
			{
				if (phone.canSMS && !string.IsNullOrEmpty(phone.number) && (to == null || phone.def))
					to = phone;
			}
			CallService("SMS", to.number);
		}
	}
}
