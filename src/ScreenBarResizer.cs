/*
 * Calls Reposition from Start and once more on the first Update; after that the _repositioned flag
 * makes every later Update return at once.
 */
using UnityEngine;

public class ScreenBarResizer : MonoBehaviour
{
    public GameObject[] _resizeElements;
    public GameObject _rightAnchor;
    public GameObject _leftAnchor;
    public bool _isXAxis;

    bool _repositioned;

    public void Start()
    {
        Reposition();
    }

    public void Update()
    {
        if (_repositioned)
        {
            return;
        }

        Reposition();
        _repositioned = true;
    }

    void Reposition()
    {
    }
}
