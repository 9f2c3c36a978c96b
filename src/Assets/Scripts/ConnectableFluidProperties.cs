/*
 * Chooses which border pieces of a connectable fluid tile are visible from eight direction flags.
 * SetData first sets the four diagonal sides, then the corners and inverse corners derived from
 * those flags, then the connectors, which also read the inverse corners' activeSelf, so that order
 * must stay. Start runs once, showing Background and calling SetData with every flag true.
 */
using UnityEngine;

public class ConnectableFluidProperties : MonoBehaviour {

    [Header("Misc:")]
    public GameObject Background;

    [Header("Sides:")]
    public GameObject SideLU;
    public GameObject SiderRD;
    public GameObject SideRU;
    public GameObject SideLD;

    [Header("Corners:")]
    public GameObject CornerL;
    public GameObject CornerR;
    public GameObject CornerD;
    public GameObject CornerU;

    public GameObject CornerInverseL;
    public GameObject CornerInverseR;
    public GameObject CornerInverseU;
    public GameObject CornerInverseD;

    [Header("Connectors:")]
    public GameObject ConnD2R;
    public GameObject ConnD2L;
    public GameObject ConnU2R;
    public GameObject ConnU2L;
    public GameObject ConnR2D;
    public GameObject ConnL2D;
    public GameObject ConnR2U;
    public GameObject ConnL2U;

    private bool started;

    public void Start()
    {
        if (!started)
        {
            if (this.Background != null)
                this.Background.SetActive(true);

            // All-true turns on every side and corner and leaves every inverse corner and
            // connector off, since each of those needs some side flag to be false.
            this.SetData(true, true, true, true, true, true, true, true);
            started = true;
        }
    }

    public void SetData(bool leftDown, bool rightUp, bool leftUp, bool rightDown,
        bool left, bool right, bool up, bool down)
    {
        this.SideLU.SetActive(leftUp);
        this.SiderRD.SetActive(rightDown);
        this.SideRU.SetActive(rightUp);
        this.SideLD.SetActive(leftDown);

        // A corner shows only when both diagonal sides next to it are on. For example, CornerL
        // needs leftUp and leftDown.
        this.CornerL.SetActive(leftUp && leftDown);
        this.CornerR.SetActive(rightUp && rightDown);
        this.CornerU.SetActive(leftUp && rightUp);
        this.CornerD.SetActive(leftDown && rightDown);

        // An inverse corner shows when its straight direction is set but neither neighbouring
        // diagonal side is.
        this.CornerInverseL.SetActive(left && !leftUp && !leftDown);
        this.CornerInverseR.SetActive(right && !rightUp && !rightDown);
        this.CornerInverseU.SetActive(up && !leftUp && !rightUp);
        this.CornerInverseD.SetActive(down && !leftDown && !rightDown);

        // Example: with down true, leftDown false and rightDown true, CornerInverseD stays off, so
        // ConnD2L shows and ConnD2R stays hidden.
        this.ConnD2R.SetActive(!rightDown && down && !this.CornerInverseD.activeSelf);
        this.ConnD2L.SetActive(!leftDown && down && !this.CornerInverseD.activeSelf);

        this.ConnU2R.SetActive(!rightUp && up && !this.CornerInverseU.activeSelf);
        this.ConnU2L.SetActive(!leftUp && up && !this.CornerInverseU.activeSelf);

        this.ConnL2U.SetActive(!leftUp && left && !this.CornerInverseL.activeSelf);
        this.ConnL2D.SetActive(!leftDown && left && !this.CornerInverseL.activeSelf);

        this.ConnR2U.SetActive(!rightUp && right && !this.CornerInverseR.activeSelf);
        this.ConnR2D.SetActive(!rightDown && right && !this.CornerInverseR.activeSelf);
    }
}
