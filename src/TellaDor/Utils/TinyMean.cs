namespace TellaDor.Utils
{
    /// <summary>
    /// Running mean of the values added; 0 while empty.
    /// </summary>
    public class TinyMean
    {
        private int _count;

        public float Mean { get; private set; }

        public void Add(float value)
        {
            _count++;
            Mean += (value - Mean) / _count;
        }
    }
}
