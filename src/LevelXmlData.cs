/*
 * Plain holder for one level's string settings, such as its file and cinematic names.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class LevelXmlData
{
    public string fileName;
    public string cinematic;
    public string tutorialHelper;
    public string chapterArt;
    public string solutionHelper;
    public string outroCinematic;
}
