/*
 * Reads a count and then one 2D int array per level, and returns a step's row by 1-based level and
 * step.
 */
using System.Collections.Generic;
using Database;

namespace Config
{
    /// <summary>
    /// 关卡配置：每行一关(第几关即序号)，每步 5 列怪物 id，0 为空
    /// </summary>
    public class CfgLevel
    {
        public static List<CfgLevel> listAll = new List<CfgLevel>();
        private int[][] steps;

        /// <summary>
        /// level、step 都从 1 开始；关卡没有这一步时返回 null
        /// </summary>
        public static int[] GetStepMonster(int level, int step)
        {
            int[][] steps = listAll[level - 1].steps;
            // With 3 steps, step 4 gives null, while step 0 or a level outside 1 to the count
            // throws on the index instead.
            return step <= steps.Length ? steps[step - 1] : null;
        }

        public static void Load(ByteArray data)
        {
            listAll.Clear();
            for (int i = data.Read_int(); i > 0; i--)
            {
                listAll.Add(new CfgLevel { steps = data.Read_int_array_2d() });
            }
        }
    }
}
