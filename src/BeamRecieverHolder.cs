using UnityEngine;

/// <summary>
/// A part of a level object that beams hit; the beam is handed to reciever.
/// </summary>
public class BeamRecieverHolder : CustomBehaviour
{
    public BeamReciever reciever;
}
