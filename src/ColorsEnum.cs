/// <summary>
/// Serializable data holders: a list of COLORS values, and one COLORS value paired with a float.
/// </summary>
[System.Serializable]
public class ColorsEnum
    {
        public System.Collections.Generic.List<COLORS> List;
    }

    [System.Serializable]
    public class LevelColors
    {
        public COLORS Color;
        public float ColorRandWeight;
    }
