using System.Collections;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Picks random indices into a list; without repeats allowed, the last pick is not chosen
    /// again while the list holds another entry.
    /// </summary>
    public class RandomizeListChoice<T> where T : ICollection
    {
        private readonly T m_list;
        private int m_lastIndex = -1;

        public RandomizeListChoice(T list)
        {
            m_list = list;
        }

        /// <returns>A random index, or -1 for an empty list.</returns>
        public int GetRandomIndex(bool allowRepeat)
        {
            int count = m_list == null ? 0 : m_list.Count;
            if (count == 0)
            {
                return -1;
            }

            int index;
            if (allowRepeat || count == 1 || m_lastIndex < 0 || m_lastIndex >= count)
            {
                index = UnityEngine.Random.Range(0, count);
            }
            else
            {
                index = UnityEngine.Random.Range(0, count - 1);
                if (index >= m_lastIndex)
                {
                    index++;
                }
            }
            m_lastIndex = index;
            return index;
        }
    }
}
