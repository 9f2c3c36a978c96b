/*
 * Makes a unit whose body is a chain of segment units trailing it, and kills all stored segments
 * when it is destroyed; segments exist only after PrepareSegments runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultipartUnit : Unit
{
    #region Stored Parameters
    List<MultipartUnitSegment> allSegments;
    #endregion


    public MultipartUnit(UnitType unitType, int[] levels, int dataPosX, int dataPosY, bool friendly)
        : base(unitType, levels, dataPosX, dataPosY, friendly)
    {
        allSegments = new List<MultipartUnitSegment>();
    }

    protected void PrepareSegments(int segmentCount)
    {
        Unit frontUnit = this;
        for(int i = 0; i < segmentCount; i++)
        {
            MultipartUnitSegment newSegment = new MultipartUnitSegment(this, frontUnit);
            // Chains the segments: the first follows this unit, and each later one follows the
            // segment made just before it.
            frontUnit = newSegment;

            newSegment.Push(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
            allSegments.Add(newSegment);
        }
    }

    public override void OnDestroy()
    {
        foreach(MultipartUnitSegment segment in allSegments)
        {
            segment.CurrentHealth = 0;
        }
        allSegments.Clear();

        base.OnDestroy();
    }
}
