/*
 * A list button that holds one custom match preset and its label, and pushes that preset into the
 * running match when clicked.
 */
using TMPro;
using UnityEngine;

public class CustomDataButton : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI nameText;
    CustomDataSO data;
    public void Init(CustomDataSO data , string name)
    {
        this.data = data;
        nameText.text = name;
    }
    public void Click()
    {
        CustomServerApplyer.Apply(data);
    }
}
