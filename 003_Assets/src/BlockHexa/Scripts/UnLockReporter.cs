/*
 * Decides whether a package is unlocked. "packageClear" checks the clear record of the package
 * named by unLockTarget. "star" compares the shared starCount with unLockTarget read as an
 * integer. Any other condition returns false.
 */
using Data;
using System;
using PriveLio.Extensions;
using UnityEngine;

public static class UnLockReporter
{
    public static Int32 starCount = 0;

	public static bool IsSatisfy(Package package)
	{
        if(package.unLockCondition.Equals("packageClear"))
        {
            Int32 index = Array.FindIndex(DataContainer<Data.Root>.Data.packages, item => item.name.Equals(package.unLockTarget));

            if (DataContainer<Data.Root>.Data.packages[index].record.isClear)
                return true;
        }

        if (package.unLockCondition.Equals("star"))
        {
            if (starCount >= Convert.ToInt32(package.unLockTarget))
                return true;
        }
        return false;
	}
}
