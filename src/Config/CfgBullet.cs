/*
 * Holds the bullet table: Load clears listAll, reads a row count and then that many rows, and Get
 * searches the list by id, giving null when none matches and the first row when ids repeat.
 */
using System.Collections.Generic;
using Database;

namespace Config
{
    /// <summary>
    /// 子弹配置
    /// </summary>
    public class CfgBullet
    {
        public static List<CfgBullet> listAll = new List<CfgBullet>();
        public int id;
        public string name;
        public string desc;
        public string skill_desc;
        public string icon;
        public int unlock_cost;
        public int unlock_level;

        public static CfgBullet Get(int id)
        {
            return listAll.Find(cfg => cfg.id == id);
        }

        public static void Load(ByteArray data)
        {
            listAll.Clear();
            for (int i = data.Read_int(); i > 0; i--)
            {
                // Reads run left to right in initialiser order, so each row in the file must hold
                // id, name, desc, skill_desc, icon, unlock_cost and unlock_level in that order.
                listAll.Add(new CfgBullet { id = data.Read_int(), name = data.Read_string(), desc = data.Read_string(), skill_desc = data.Read_string(), icon = data.Read_string(), unlock_cost = data.Read_int(), unlock_level = data.Read_int() });
            }
        }
    }
}
