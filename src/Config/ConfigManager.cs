/*
 * Loads the config tables one per Update call after Initialize, each from
 * StreamingAssets/Config/<name>.bytes, pairing tableNames and tableLoaders by index, so the two
 * arrays must stay in the same order.
 */
using System;
using System.IO;
using Database;
using UnityEngine;

namespace Config
{
    /// <summary>
    /// 配置表管理：Initialize 后每帧 Update 读入一张表，全部读完 hasInit 为 true
    /// </summary>
    public class ConfigManager : Singleton<ConfigManager>
    {
        public bool hasInit;
        /// <summary>
        /// -1 means Initialize has not run, so Update does nothing until it does.
        /// </summary>
        private int loadedCount = -1;
        private static readonly string[] tableNames = { "CfgBullet", "CfgMonster", "CfgLevel" };
        private static readonly Action<ByteArray>[] tableLoaders = { CfgBullet.Load, CfgMonster.Load, CfgLevel.Load };

        public void Initialize()
        {
            hasInit = false;
            loadedCount = 0;
        }

        public void Update()
        {
            if (loadedCount < 0 || hasInit)
            {
                return;
            }
            tableLoaders[loadedCount](new ByteArray(Path.Combine(Application.streamingAssetsPath, "Config/" + tableNames[loadedCount] + ".bytes")));
            // After the third load loadedCount is 3, equal to the length, so hasInit turns true
            // and later Updates return early.
            hasInit = ++loadedCount == tableLoaders.Length;
        }
    }
}
