/*
 * Serializable four-sided margin of floats that can be printed as a semicolon-separated string.
 */
using System;
using UnityEngine;


[Serializable]
public class Margin
{
    public float Left;
    public float Right;
    public float Top;
    public float Bottom;

    public Margin()
    {
            
    }

    /// <summary>
    /// Arguments run left, top, right, bottom, which is not the order the fields are declared in.
    /// </summary>
    public Margin(float t_f_Left, float t_f_Top, float t_f_Right, float t_f_Bottom)
    {
        Left = t_f_Left;
        Top = t_f_Top;
        Right = t_f_Right;
        Bottom = t_f_Bottom;
    }

    public override string ToString()
    {
        // Prints in constructor order, so Margin(1,2,3,4) gives 1;2;3;4.
        return "" + Left + ";" + Top + ";" + Right + ";" + Bottom;
    }
}
