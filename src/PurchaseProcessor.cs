using System;

public static class PurchaseProcessor
{
    public static event Action UpdateEnergy_Event;
}
