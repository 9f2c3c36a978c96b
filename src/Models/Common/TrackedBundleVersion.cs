/*
 * Declares a fixed set of build version records, each with a version string, a build type and an
 * index. Constructing an instance fills its history list with those records in index order. The
 * constructor also copies the current record's version and build type into the shared static
 * fields. Those static fields are shared by all instances, so they hold data only after the first
 * construction.
 */
using UnityEngine;
using System.Collections;

public class TrackedBundleVersion
{
	public static readonly string bundleIdentifier = "com.dalvorio.worldclash";

	/// <summary>
	/// Both stay empty until a TrackedBundleVersion has been constructed; code reading them earlier
	/// gets empty strings.
	/// </summary>
	public static string currentBuildType = string.Empty;
	public static string currentVersion = string.Empty;
    public static string compilationUser = "Build.User";
    public static string compilationMachine = "BUILD-PC-01";
	public static string unityVersion = "4.5.5f1";
    public static string compilationTime = "2014-11-25 13:17 UTC";

    /// <summary>
    /// The third argument is an index that grows by one per declaration, from 0 here to 20 for the
    /// last record; a release with no build type uses an empty string.
    /// </summary>
    public static readonly TrackedBundleVersionInfo Version_1_39_21_ALPHA = new TrackedBundleVersionInfo("1.39.21","ALPHA",0);
    public static readonly TrackedBundleVersionInfo Version_1_39_22_ALPHA = new TrackedBundleVersionInfo("1.39.22","ALPHA",1);
    public static readonly TrackedBundleVersionInfo Version_1_39_23_ALPHA = new TrackedBundleVersionInfo("1.39.23","ALPHA",2);
    public static readonly TrackedBundleVersionInfo Version_1_39_24_ALPHA = new TrackedBundleVersionInfo("1.39.24","ALPHA",3);

    public static readonly TrackedBundleVersionInfo Version_1_40_25_ALPHA = new TrackedBundleVersionInfo("1.40.25","ALPHA",4);
    public static readonly TrackedBundleVersionInfo Version_1_40_25_ = new TrackedBundleVersionInfo("1.40.25",string.Empty,5);

    public static readonly TrackedBundleVersionInfo Version_1_41_27_ALPHA = new TrackedBundleVersionInfo("1.41.27","ALPHA",6);
    public static readonly TrackedBundleVersionInfo Version_1_41_28_ALPHA = new TrackedBundleVersionInfo("1.41.28","ALPHA",7);
    public static readonly TrackedBundleVersionInfo Version_1_41_29_ALPHA = new TrackedBundleVersionInfo("1.41.29","ALPHA",8);
    public static readonly TrackedBundleVersionInfo Version_1_41_30_ALPHA = new TrackedBundleVersionInfo("1.41.30","ALPHA",9);
    public static readonly TrackedBundleVersionInfo Version_1_41_32_ = new TrackedBundleVersionInfo("1.41.32",string.Empty,10);

    public static readonly TrackedBundleVersionInfo Version_1_42_33_ALPHA = new TrackedBundleVersionInfo("1.42.33","ALPHA",11);

    /// <summary>
    /// When one version has both kinds, the record with the empty build type takes the lower index.
    /// </summary>
    public static readonly TrackedBundleVersionInfo Version_1_43_34_ = new TrackedBundleVersionInfo("1.43.34",string.Empty,12);
    public static readonly TrackedBundleVersionInfo Version_1_43_34_ALPHA = new TrackedBundleVersionInfo("1.43.34","ALPHA",13);

    public static readonly TrackedBundleVersionInfo Version_1_44_35_ = new TrackedBundleVersionInfo("1.44.35",string.Empty,14);
    public static readonly TrackedBundleVersionInfo Version_1_44_35_ALPHA = new TrackedBundleVersionInfo("1.44.35","ALPHA",15);

    public static readonly TrackedBundleVersionInfo Version_1_45_36_ = new TrackedBundleVersionInfo("1.45.36",string.Empty,16);
    public static readonly TrackedBundleVersionInfo Version_1_45_36_ALPHA = new TrackedBundleVersionInfo("1.45.36","ALPHA",17);

    public static readonly TrackedBundleVersionInfo Version_1_46_37_ALPHA = new TrackedBundleVersionInfo("1.46.37","ALPHA",18);
    public static readonly TrackedBundleVersionInfo Version_1_47_38_ALPHA = new TrackedBundleVersionInfo("1.47.38","ALPHA",19);
    public static readonly TrackedBundleVersionInfo Version_1_48_39_ALPHA = new TrackedBundleVersionInfo("1.48.39", "ALPHA", 20);

    /// <summary>
    /// Holds the same version, build type and index as the last record, but it is built separately,
    /// so a new release must update both this line and the list.
    /// </summary>
    public static readonly TrackedBundleVersionInfo current = new TrackedBundleVersionInfo("1.48.39", "ALPHA", 20);

    /// <summary>
    /// Untyped list of records, one per instance; readers must cast its items back to the record
    /// type.
    /// </summary>
    public ArrayList history = new ArrayList();

	/// <summary>
	/// The adds follow index order, so history[i] is the record built with index i, for example
	/// history[5] is the one with index 5.
	/// </summary>
	public TrackedBundleVersion()
	{
        history.Add(Version_1_39_21_ALPHA);
        history.Add(Version_1_39_22_ALPHA);
        history.Add(Version_1_39_23_ALPHA);
        history.Add(Version_1_39_24_ALPHA);

        history.Add(Version_1_40_25_ALPHA);
        history.Add(Version_1_40_25_);
        
        history.Add(Version_1_41_27_ALPHA);
        history.Add(Version_1_41_28_ALPHA);
        history.Add(Version_1_41_29_ALPHA);
        history.Add(Version_1_41_30_ALPHA);
        history.Add(Version_1_41_32_);

        history.Add(Version_1_42_33_ALPHA);

        history.Add(Version_1_43_34_);
        history.Add(Version_1_43_34_ALPHA);

        history.Add(Version_1_44_35_);
        history.Add(Version_1_44_35_ALPHA);

        history.Add(Version_1_45_36_);
        history.Add(Version_1_45_36_ALPHA);

        history.Add(Version_1_46_37_ALPHA);
        history.Add(Version_1_47_38_ALPHA);
        history.Add(Version_1_48_39_ALPHA);

        // Runs on every construction and overwrites the static fields each time.
        currentVersion = current.version;
        currentBuildType = current.buildType;
	}
}
