/*
 * Persists a single ExternalDeviceData record as a JSON string in the registry through
 * RegistryHelper, and can read it back or blank it. All three operations take the same lock around
 * the registry access. Each one catches any exception, logs it and reports failure as false or
 * null instead of throwing. Delete writes an empty string, and Read treats an empty stored string
 * as having no record.
 */
using System;
using System.Management;
using System.Windows.Forms;
using GarriTra.Model;
using GarriTra.Util;
using static GarriTra.Util.LogHelper;

namespace GarriTra
{
    /// <summary>
    /// 外设数据保存对象
    /// </summary>
    public class ExternalDeviceDataOperation
    {
        /// <summary>
        /// Assigned once in the static constructor and shared by Save, Read and Delete.
        /// </summary>
        private static readonly object logLock = null;

        static ExternalDeviceDataOperation()
        {
            logLock = new object();

        }

        /// <summary>
        /// 保存当前记录外设数据
        /// </summary>
        /// <param name="data">数据对象</param>
        /// <returns></returns>
        public static bool Save(ExternalDeviceData data)
        {
            try
            {
                // Serialization happens before the lock is taken, so only the registry write is
                // serialized. A serialization error still ends in the catch and returns false.
                string jsonMsg = JsonHelper.ObjectToString(data);
                lock (logLock)
                {
                    RegistryHelper.Instance.SetExternalDeviceData(jsonMsg);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log("[ExternalDeviceDataFile] [Save] 保存数据异常：ex = " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// 读取当前记录的外设数据
        /// </summary>
        /// <returns></returns>
        public static ExternalDeviceData Read()
        {
            try
            {
                ExternalDeviceData ret = null;
                lock (logLock)
                {
                    string externalDeviceString = RegistryHelper.Instance.GetExternalDeviceData();
                    // An empty or null stored value, such as after Delete, makes Read return null
                    // without attempting to deserialize.
                    if (!string.IsNullOrEmpty(externalDeviceString))
                    {
                        ret = JsonHelper.StringToObject<ExternalDeviceData>(externalDeviceString);
                    }
                }

                return ret;
            }
            catch (Exception ex)
            {
                Log("[ExternalDeviceDataFile] [Read] 读取数据异常：ex = " + ex.Message);

                return null;
            }
        }
        /// <summary>
        /// 将文件内容设置为空
        /// </summary>
        /// <returns></returns>
        public static bool Delete()
        {
            try
            {
                lock (logLock)
                {
                    RegistryHelper.Instance.SetExternalDeviceData("");
                }

                return true;
            }
            catch (Exception ex)
            {
                Log("[ExternalDeviceDataFile] [Delete] 删除数据异常：ex = " + ex.Message);
                return false;
            }
        }
    }
}
