/*
 * Stores monster rows in a dictionary keyed by id; Load clears it, reads a count, then for each
 * row an id followed by its six fields.
 */
using System.Collections.Generic;
using Database;

namespace Config
{
    /// <summary>
    /// 怪物(箱子)配置，size 2 为占两列的 boss
    /// </summary>
    public class CfgMonster
    {
        private static Dictionary<int, CfgMonster> dictAll = new Dictionary<int, CfgMonster>();
        public int type;
        public int size;
        public int hp;
        public int hp_grow;
        public int wall_damage;
        public string icon;

        public static CfgMonster Get(int id)
        {
            // An id that was never loaded throws KeyNotFoundException instead of returning null.
            return dictAll[id];
        }

        public static void Load(ByteArray data)
        {
            dictAll.Clear();
            for (int i = data.Read_int(); i > 0; i--)
            {
                int id = data.Read_int();
                // A repeated id replaces the earlier row.
                dictAll[id] = new CfgMonster { type = data.Read_int(), size = data.Read_int(), hp = data.Read_int(), hp_grow = data.Read_int(), wall_damage = data.Read_int(), icon = data.Read_string() };
            }
        }
    }
}
