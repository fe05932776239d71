using System;
using System.IO;
using GarriTra.Util;

namespace GarriTra
{
    /// <summary>
    /// 恢复配置数据文件: RecoveryData.json beside the program.
    /// </summary>
    public static class RecoveryDataOperation
    {
        private static readonly object fileLock = new object();

        private static string FilePath
        {
            get { return Path.Combine(Utils.GetBasePath(), "RecoveryData.json"); }
        }

        /// <summary>
        /// Writes the record; false on failure.
        /// </summary>
        public static bool Save(RecoveryData data)
        {
            try
            {
                string json = JsonHelper.ObjectToString(data);
                lock (fileLock)
                {
                    File.WriteAllText(FilePath, json);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("[RecoveryDataOperation] [Save] 保存恢复配置数据异常：ex = " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the record; null when there is none or it cannot be read.
        /// </summary>
        public static RecoveryData Read()
        {
            try
            {
                lock (fileLock)
                {
                    if (!File.Exists(FilePath))
                    {
                        return null;
                    }
                    return JsonHelper.StringToObject<RecoveryData>(File.ReadAllText(FilePath));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[RecoveryDataOperation] [Read] 读取恢复配置数据异常：ex = " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Deletes the record file; false on failure.
        /// </summary>
        public static bool Delete()
        {
            try
            {
                lock (fileLock)
                {
                    File.Delete(FilePath);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("[RecoveryDataOperation] [Delete] 删除恢复配置数据异常：ex = " + ex.Message);
                return false;
            }
        }
    }
}
