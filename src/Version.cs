/*
 * Compile-time build settings: the build type is Unlocked, with a label string for each build
 * kind, payedBeta set to false, a version index and a fixed release timestamp.
 */
using System;
using UnityEngine;

public static class Version
{
    public enum BuildType
    {
        Development,
        Beta,
        Unlocked
    }

	public const Version.BuildType buildType = Version.BuildType.Unlocked;

	public const bool payedBeta = false;
	
	public const string betaVersion = "Beta Update 3";
	public const string developmentVersion = "Development Version";
	public const string unlockedVersion = "Full Release 2a";

    public const int versionIndex = 1;
    public static readonly DateTime releaseDate = new DateTime(2016, 12, 06, 15, 00, 00);
}
