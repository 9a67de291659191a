/*
 * At start, writes the CollusionManager singleton's version number into the assigned text,
 * prefixed by its build date and four spaces unless LootyEnvironment.isAppStoreBuild is set.
 */
using UnityEngine;
using TMPro;

public class CollusionVersionNumber : MonoBehaviour {

    [SerializeField] private TextMeshProUGUI text;

    void Start () {
        if (LootyEnvironment.isAppStoreBuild)
        {
            text.text = Singleton<CollusionManager>.Instance.VersionNumber;
        }
        else
        {
            text.text = Singleton<CollusionManager>.Instance.buildDate + "    " + Singleton<CollusionManager>.Instance.VersionNumber;
        }
    }
}
