/*
 * Holds a path string; any string converts implicitly into a new BindingPath carrying it.
 */
using VoxelBusters.RuntimeSerialization;
using System;

[Serializable]
[RuntimeSerializable(true)]
public class BindingPath
{
    public string Path = "InsertPath";

    public BindingPath()
    {

    }

    public static implicit operator BindingPath(string t_lp_Path)
    {
        return new BindingPath() { Path = t_lp_Path };
    }
}
