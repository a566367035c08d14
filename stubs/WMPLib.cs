// Stand-in for the Windows Media Player control (WMPLib): plays no sound; its state follows
// play and stop, and play raises the media error for a file that is not there.
using System.IO;

namespace WMPLib
{
	public enum WMPPlayState
	{
		wmppsUndefined = 0,
		wmppsStopped = 1,
		wmppsPaused = 2,
		wmppsPlaying = 3,
	}

	public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(int NewState);
	public delegate void _WMPOCXEvents_MediaErrorEventHandler(object pMediaObject);

	public class WindowsMediaPlayer
	{
		public string URL = string.Empty;
		public WMPPlayState playState = WMPPlayState.wmppsUndefined;
		public readonly Controls controls;

		public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;
		public event _WMPOCXEvents_MediaErrorEventHandler MediaError;

		public WindowsMediaPlayer()
		{
			controls = new Controls(this);
		}

		private void SetState(WMPPlayState state)
		{
			playState = state;
			if (PlayStateChange != null)
				PlayStateChange((int)state);
		}

		public class Controls
		{
			private readonly WindowsMediaPlayer player;

			internal Controls(WindowsMediaPlayer player)
			{
				this.player = player;
			}

			public void play()
			{
				if (!File.Exists(player.URL))
				{
					if (player.MediaError != null)
						player.MediaError(player.URL);
					return;
				}
				player.SetState(WMPPlayState.wmppsPlaying);
			}

			public void stop()
			{
				player.SetState(WMPPlayState.wmppsStopped);
			}
		}
	}
}
