/*
 * Serializable data shapes for dialog definitions: a list of named dialogs, each split into
 * per-character branches of indexed steps that carry the speaker, the speaker's icon and the text.
 */
using System.Collections.Generic;

[System.Serializable]
public class XmlDialogsData
{
    public List<XmlDialog> Dialogs;
}

[System.Serializable]
public class XmlDialog
{
    public string Name;
    public List<XmlDialogBranch> Branches;
}

[System.Serializable]
public class XmlDialogBranch
{
    public string Character;
    public List<XmlDialogStep> Steps;
}

[System.Serializable]
public class XmlDialogStep
{
    public int Index;
    public string Actor;
    public string ActorIcon;
    public string Text;
}
