/*
 * Holds references to the round's UI pieces; Scenes.Round fills all six.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI : MonoBehaviour
{
    public Image blk;
    public GameObject controls, openButton, pauseBtn, dropButton, pauseScreen;
}
