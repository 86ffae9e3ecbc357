/// <summary>
/// Condition effects as bit flags; Damage sets bit n for each effect index n it reads.
/// </summary>
[System.Flags]
internal enum ConditionEffects : ulong
{
    Nothing = 0
}
