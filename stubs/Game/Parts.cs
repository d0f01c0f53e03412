// Stand-in for the game's parts and the stock reaction wheel. GetPotentialTorque reports the
// wheel's full torque with neither the authority limiter nor the adjusters, as the unfixed game does.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Part
{
    public List<PartModule> Modules = new List<PartModule>();
}

public class PartModule { }

public class ModuleReactionWheel : PartModule
{
    public float PitchTorque;
    public float YawTorque;
    public float RollTorque;
    /// <summary>Percent of the torque the wheel may use.</summary>
    public float authorityLimiter = 100f;
    /// <summary>Failures acting on the wheel, each a factor its torque is scaled by.</summary>
    public List<float> adjusterCache = new List<float>();

    public Vector3 ApplyTorqueAdjustments(Vector3 torque)
    {
        foreach (float factor in adjusterCache) torque = torque * factor;
        return torque;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GetPotentialTorque(out Vector3 pos, out Vector3 neg)
    {
        pos = new Vector3(PitchTorque, RollTorque, YawTorque);
        neg = pos;
    }
}
