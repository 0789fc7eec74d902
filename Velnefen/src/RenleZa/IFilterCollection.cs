namespace RenleZa
{
    /// <summary>
    /// Keeps one effect object per effect kind.
    /// </summary>
    public interface IFilterCollection
    {
        IFilter GetFilter(EffectType effectType);
        void SetFilter(EffectType effectType, IFilter filter);
    }
}
