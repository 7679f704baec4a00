// Stand-in for the native popup plug-in (MobileNativeMessage, MobileNativeDialog, MNDialogResult): there is
// no native UI; a popup is logged and kept as Last, and whoever plays the user answers it with Close() or
// Answer(result), which raises OnComplete. Host.Reset() forgets Last.
using System;

public enum MNDialogResult { YES, NO }

public class MobileNativeMessage
{
	public static MobileNativeMessage Last;
	public readonly string Title, Message;
	public event Action OnComplete;

	static MobileNativeMessage() { UnityEngine.Host.ResetHooks += () => Last = null; }

	public MobileNativeMessage(string title, string message)
	{
		Title = title;
		Message = message;
		Last = this;
		UnityEngine.Debug.Log("Native message: " + title + ": " + message);
	}

	public void Close()
	{
		OnComplete?.Invoke();
	}
}

public class MobileNativeDialog
{
	public static MobileNativeDialog Last;
	public readonly string Title, Message, Yes, No;
	public event Action<MNDialogResult> OnComplete;

	static MobileNativeDialog() { UnityEngine.Host.ResetHooks += () => Last = null; }

	public MobileNativeDialog(string title, string message, string yes, string no)
	{
		Title = title;
		Message = message;
		Yes = yes;
		No = no;
		Last = this;
		UnityEngine.Debug.Log("Native dialog: " + title + ": " + message + " [" + yes + "/" + no + "]");
	}

	public void Answer(MNDialogResult result)
	{
		OnComplete?.Invoke(result);
	}
}
