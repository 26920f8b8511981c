/*
 * Serializable record that links one exit index to a target scene and entrance, and holds the exit
 * objects that belong to that exit.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
public class ExitAreaConfiguration
{
    public int ExitAreaIndex;
    public string TargetAreaScene;
    public int TargetEntranceIndex;
    public List<ExitArea> ExitAreaObjects;

    public void ClearExitAreas()
    {
        ExitAreaObjects = new List<ExitArea>();
    }
    public void AddExitArea(ExitArea exitArea)
    {
        // Creates the list when it is still null, so adding works before ClearExitAreas has ever
        // run.
        if (this.ExitAreaObjects == null)
        {
            this.ExitAreaObjects = new List<ExitArea>();
        }
        this.ExitAreaObjects.Add(exitArea);
    }
}
