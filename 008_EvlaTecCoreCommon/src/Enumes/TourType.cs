namespace EvlaTec.Core.Common.Enumes
{
    public enum TourType
    {
        // Server rows of the current tour arrive without a type (0) and are read back as Fix or Workflow.
        Fix = 0,
        Workflow = Fix,
        Active = Fix,
        Current = Fix,
        Entload = Fix,
        Pending = 1,
        History = 2,
        All = 3
    }
}
