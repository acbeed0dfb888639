/*
 * Init copies the given string into the linked TextMeshPro text component.
 */
using UnityEngine;
using TMPro;

public class BoardAxisLabelRender : MonoBehaviour
{
    public TMP_Text mainLbl;

    public void Init(string label)
    {
        mainLbl.text = label;
    }
}
