/*
 * A static clipboard wrapper that creates its backend on first use. On Android the board getter
 * creates an AndroidBoard, which calls static setText and getText methods on a Java class through
 * JNI; elsewhere an EditorBoard, which uses Unity's GUIUtility.systemCopyBuffer.
 */
using UnityEngine;

internal interface IBoard
{
    void SetText(string str);
    string GetText();
}

public class UniClipboard
{
    private static IBoard _board;
    private static IBoard board
    {
        get
        {
            // The Java class is bound only when the board is first created here, not in a static
            // initializer.
            if (_board == null)
            {
                _board = Application.platform == RuntimePlatform.Android ? (IBoard)new AndroidBoard() : new EditorBoard();
            }
            return _board;
        }
    }

    public static void SetText(string str)
    {
        Debug.Log("SetText");
        board.SetText(str);
    }


    public static string GetText()
    {
        return board.GetText();
    }
}

/// <summary>
/// エディタの処理
/// </summary>
internal class EditorBoard : IBoard
{
    public void SetText(string str)
    {
        GUIUtility.systemCopyBuffer = str;
    }

    public string GetText()
    {
        return GUIUtility.systemCopyBuffer;
    }
}

internal class AndroidBoard : IBoard
{
    //静的関数からだと、AndroidJavaClass自体の初期化は失敗する
    private AndroidJavaClass cb = new AndroidJavaClass("jp.ne.donuts.uniclipboard.Clipboard");

    public void SetText(string str)
    {
        Debug.Log("Set Text At AndroidBoard: " + str);
        // The Java class must provide a static setText that takes a string, and a static getText
        // that returns one.
        cb.CallStatic("setText", str);
    }

    public string GetText()
    {
        return cb.CallStatic<string>("getText");
    }
}
