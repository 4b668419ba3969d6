/*
 * Holds the user's treasure chests in list order, with a map from each chest's index to its
 * position in the list. It also has a grid count clamped to a range and bit tests against the
 * model's ready mask. Chests keeps the list and the map in step: adding appends the chest and
 * records its new position, while removing and unshifting shift other chests and so rebuild the
 * whole map. Lookups log a warning through Tracer and give up when the map has no entry or the
 * stored position lies past the end of the list.
 */
using Bralefen.Common;
using System.Collections.Generic;
using Solrotix;

namespace Bralefen.User.TreasureChest
{
    public class MaxGrid
    {
        /// <summary>
        /// Starts at 5, the same as DEFAULT_GRID_AMOUNT, so an unset grid already lies in range.
        /// </summary>
        uint m_amount = 5;

        public uint amount 
        {
            get { return m_amount; }
            // Clamps the value to 5..10: 3 becomes 5, 12 becomes 10, and 7 stays 7.
            set 
            {
                m_amount = value;
                if (m_amount < DEFAULT_GRID_AMOUNT) 
                { 
                    m_amount = DEFAULT_GRID_AMOUNT;
                }
                else if (m_amount > MAX_GRID_AMOUNT) 
                { 
                    m_amount = MAX_GRID_AMOUNT;
                } 
            } 
        }

        const uint DEFAULT_GRID_AMOUNT = 5;
        const uint MAX_GRID_AMOUNT = 10;
    }

    public class Chests
    {
        public bool IsExist(uint chestIndex)
        {
            return m_chestPositions.ContainsKey(chestIndex);
        }
        public void AddChest(Bralefen.User.TreasureChest.TreasureChest chest)
        {
            // Dictionary.Add throws on a chest index already present, so a duplicate is refused
            // before the list grows.
            m_chestPositions.Add(chest.index, (uint)m_chestsArray.Count);
            m_chestsArray.Add(chest);
        }
        public void RemoveChest(Bralefen.User.TreasureChest.TreasureChest chest)
        {
            uint arrayIndex = 0;
            if (!m_chestPositions.TryGetValue(chest.index, out arrayIndex)) return;
            if (arrayIndex >= m_chestsArray.Count) return;

            m_chestPositions.Remove(chest.index);
            m_chestsArray.RemoveAt((int)arrayIndex);
            
            // RemoveAt moves every later chest down one place, so the whole map is rebuilt. With
            // three chests, removing position 1 moves the chest at 2 to 1.
            ResetChestPositions();
        }
        public void UnshiftChest(Bralefen.User.TreasureChest.TreasureChest chest)
        {
            // The chest's index must not already be present: ResetChestPositions adds every index
            // to the map, and Dictionary.Add throws on a repeat.
            m_chestsArray.Insert(0, chest);
            ResetChestPositions();
        }

        public void UpdateChest(Bralefen.User.TreasureChest.TreasureChest chest)
        {
            uint arrayIndex = 0;
            if (!m_chestPositions.TryGetValue(chest.index, out arrayIndex))
            {
                Tracer.WriteWarn("GetChest chest index : " + chest.index + " error?! ");
                return;
            }
            if (arrayIndex >= m_chestsArray.Count)
            {
                Tracer.WriteWarn("GetChest chest arrayIndex : " + arrayIndex + " error?! ");
                return;
            }
            // The chest is replaced at its old position, so the map stays valid as long as the
            // chest keeps the same index.
            m_chestsArray[(int)arrayIndex] = chest;
        }

        public Bralefen.User.TreasureChest.TreasureChest GetChest(uint chestIndex)
        {
            // A miss returns this new default chest rather than null; IsExist tells a real chest
            // from this placeholder.
            Bralefen.User.TreasureChest.TreasureChest chest = new User.TreasureChest.TreasureChest();
            uint arrayIndex = 0;
            if (!m_chestPositions.TryGetValue(chestIndex, out arrayIndex))
            {
                Tracer.WriteWarn("GetChest chest index : " + chestIndex + " error?! ");
                return chest;
            }
            if (arrayIndex >= m_chestsArray.Count)
            {
                Tracer.WriteWarn("GetChest chest arrayIndex : " + arrayIndex + " error?! ");
                return chest;
            }

            return m_chestsArray[(int)arrayIndex];
        }

        public List<Bralefen.User.TreasureChest.TreasureChest> Get()
        {
            return m_chestsArray;
        }

        private void ResetChestPositions() 
        {
            m_chestPositions.Clear();
            for (int index = 0; index < m_chestsArray.Count; index++)
            {
                m_chestPositions.Add(m_chestsArray[index].index, (uint)index);
            }
        }

        private Dictionary<uint, uint> m_chestPositions = new Dictionary<uint,uint>();
        private List<Bralefen.User.TreasureChest.TreasureChest> m_chestsArray = new List<User.TreasureChest.TreasureChest>();
    }

    public class MatchFlagsHelper
    {
        /// <summary>
        /// True only when every bit of flags is set in value. For value 13 (1|4|8), CHESTS|KEYS
        /// (12) gives 13&amp;12=12, so true; MAX_GRID (2) gives 0, so false.
        /// </summary>
        public static bool Match(uint value, TreasureModelFlag flags) { return (uint)flags == (value & (uint)flags); }

        /// <summary>
        /// True only when no bit of flags is set: 13&amp;2=0, so MAX_GRID is absent from 13.
        /// </summary>
        public static bool Forbid(uint value, TreasureModelFlag flags) { return 0 == (value & (uint)flags); }
    }
}
