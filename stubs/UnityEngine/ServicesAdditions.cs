// Helper of the service stand-ins (Appodeal, DataPrivacy), not a Unity type: a plug-in's answer is posted
// to the player loop (the main-loop synchronization context), which raises it on its next frame, after the
// call that asked for it has returned, as the real plug-ins answer later on the main thread.
using System;
using System.Threading;

namespace UnityEngine
{
	internal static class PluginCallback
	{
		internal static void Later(Action answer)
		{
			Host.MainThreadContext.Post(_ => answer(), null);
		}
	}
}
