/*
 * Serializable credit costs, one integer per paid action, with defaults from 1 to 5.
 */
using System;

[Serializable]
public class DecreaseCreditsValues
{
    public int RefreshBlockButton = 1;
    public int IncreaseOneHp = 2;
    public int RemoveTopFiveLayers = 5;
    public int Add5Blocks = 2;
    public int Add30Seconds = 2;
    public int UndoButton = 1;
}
