using UnityEngine;

public class PackageName
{
    /// <summary>
    /// Package display names indexed from 0; PausePanel indexes this array directly with the
    /// package number.
    /// </summary>
    public static string[] Name = { "脱离险境", "仓库里", "兔子洞里", "营救", "穿越大火", "五针松", "龙舌兰高原", "杜鹃花园", "椰子海滩" };
}
