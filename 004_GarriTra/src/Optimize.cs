/*
 * Lowers background load for gaming. It stops a set of Windows services, asks a plugin to clean
 * memory, and saves a recovery record so the stopped services can be restarted later, even after
 * an abnormal exit. StopServices fills in the shared ServiceStatus.ServiceStatusCollection and
 * sets GlobalCurrentStatus.InGameAccelerating. SaveRecoveryDataFile then persists both, and
 * StartRecovery reads them back to restart what was stopped. RecoveryDataForExceptionExit runs the
 * same restore from the saved record on the next start. KillProcesses separately ends chosen
 * processes and totals their reported memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using GarriTra.Model;
using GarriTra.Util;

namespace GarriTra
{
    public class Optimize
    {
        private static Optimize instance;

        /// <summary>
        /// Raised by StopServices when its pass ends, whether or not the pass succeeded, with a
        /// null sender and null arguments.
        /// </summary>
        public event EventHandler CloseServiceCompletedEvent;

        private Optimize()
        {
        }

        /// <summary>
        /// Creates the single shared instance on first read and returns that same instance
        /// afterwards.
        /// </summary>
        public static Optimize Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Optimize();
                }
                return instance;
            }
        }
        /// <summary>
        /// StopServices and CleanMemory are started but not awaited, so this returns at once. With
        /// boost off, stopServicesTask stays completed, so in OC mode the record is saved without
        /// waiting.
        /// </summary>
        public void AccelerateBackground()
        {
            Task stopServicesTask = Task.CompletedTask;
            if (RegistryHelper.Instance.GetIsGamingBoost())
            {
                stopServicesTask = StopServices();
                CleanMemory();
            }
            // The record is written when either boost or OC mode is on, even if no services were
            // stopped; it waits until StopServices has recorded the services it stopped.
            if (RegistryHelper.Instance.GetIsGamingBoost() ||
                RegistryHelper.Instance.GetIsPerformOCMode())
            {
                stopServicesTask.ContinueWith(t => SaveRecoveryDataFile());
            }
        }

        //保存恢复数据
        public void SaveRecoveryDataFile()
        {
            // Captures the flag, the service statuses and the original game mode, so StartRecovery
            // can restore them from the saved record after a restart of the program.
            RecoveryData data = new RecoveryData();
            data.InGameAccelerating = GlobalCurrentStatus.InGameAccelerating;
            data.ServiceStatusCollection = ServiceStatus.ServiceStatusCollection;
            data.OriginalGameMode = GlobalCurrentStatus.OriginalGameMode;
            RecoveryDataOperation.Save(data);
        }

        public async Task StopServices()
        {
            await Task.Delay(1000);
            await Task.Run(() =>
            {
                try
                {
                    LogHelper.Log("[Optimize] [GameAccelerate] 开始停止服务。");
                    // The system list is read once. Each configured entry is matched against it by
                    // lowercased service name, so an entry matches only when its stored
                    // ServiceName is all lowercase.
                    ServiceController[] serviceList = ServiceController.GetServices();
                    foreach (ServiceStatus ss in ServiceStatus.ServiceStatusCollection)
                    {
                        var item = serviceList.FirstOrDefault(p => { return p.ServiceName.ToLower() == ss.ServiceName; }); //在系统服务列表中找到对应的项
                        if (item != null)
                        {
                            ss.DisplayName = item.DisplayName;
                            // The status before stopping is kept because StartRecovery restarts a
                            // service only when this value is Running.
                            ss.OriginalStatus = item.Status;
                            ss.ServiceType = item.ServiceType;
                            ss.StartType = item.StartType;
                            ss.CurrentStatus = item.Status;
                            ss.IsExist = true;

                            // Services that are already stopped, or running but not stoppable, are
                            // left as they are, with CurrentStatus equal to OriginalStatus.
                            if (item.Status == ServiceControllerStatus.Running && item.CanStop)
                            {
                                // A service that refuses to stop is left running, and the others
                                // are still stopped.
                                try
                                {
                                    item.Stop();
                                    ss.CurrentStatus = ServiceControllerStatus.Stopped;
                                }
                                catch (Exception ex)
                                {
                                    LogHelper.Log($"[Optimize] [StopServices] service_name = {ss.ServiceName} 停止失败：ex = " + ex.Message);
                                }
                            }
                            LogHelper.Log($"[Optimize] [StopServices] service_name = {ss.ServiceName} \t original_status = {ss.OriginalStatus} \t current_status = {ss.CurrentStatus} \t service_type = {ss.ServiceType} \t display_name = {ss.DisplayName}");
                        }
                        else
                        {
                            // An entry with no matching service keeps its other fields, and
                            // StartRecovery skips it too because it finds no match there either.
                            ss.IsExist = false;
                        }
                    }
                    // Reached unless the service list can't be read; StartRecovery restarts
                    // nothing unless this flag is true.
                    GlobalCurrentStatus.InGameAccelerating = true;
                }
                catch (Exception ex)
                {
                    LogHelper.Log("[Optimize] [StopServices] 优化性能停止服务时异常：ex = " + ex.Message);
                }
            });
            LogHelper.Log("[Optimize] [StopServices] 完成停止服务优化。");
            CloseServiceCompletedEvent?.Invoke(null, null);//停止服务完成，触发事件通知前端
        }

        public async Task CleanMemory()
        {
            // The boost setting is checked here as well, so a direct call does nothing when boost
            // is off.
            if (!RegistryHelper.Instance.GetIsGamingBoost()) return;
            await Task.Delay(2000);
            await Task.Run(() =>
            {
                PluginDll.Instance.CleanMemory();
            });
            LogHelper.Log("[Optimize] [CleanMemory] 完成调用清理内存优化。");
        }

        public void RecoveryDataForExceptionExit()
        {
            // A record on disk means an earlier session saved one and never reached StartRecovery,
            // which deletes it.
            RecoveryData recoveryData = RecoveryDataOperation.Read();
            if (recoveryData != null) //存在异常，需要恢复服务配置
            {
                LogHelper.Log("[Optimize] [RecoveryDataForExceptionExit] 找到恢复配置数据，准备开始恢复配置。");
                // Deleting before restoring means that if the recovery itself ends the process,
                // the next start finds no record and does not repeat it.
                RecoveryDataOperation.Delete();//先删除恢复配置数据文件
                StartRecovery(recoveryData);
            }
            else
            {
                LogHelper.Log("[Optimize] [RecoveryDataForExceptionExit] 未找到恢复配置数据。");
            }
        }

        /// <summary>
        /// Without an argument, the in-memory state of this session is restored. With a record,
        /// that record first replaces the shared flag, the service list and the game mode.
        /// </summary>
        public void StartRecovery(RecoveryData data = null)
        {
            if (data != null)
            {
                GlobalCurrentStatus.InGameAccelerating = data.InGameAccelerating;
                ServiceStatus.ServiceStatusCollection = data.ServiceStatusCollection;
                GlobalCurrentStatus.OriginalGameMode = data.OriginalGameMode;
            }
            if (GlobalCurrentStatus.InGameAccelerating)
            {
                // Cleared before restarting, so a second call does nothing even if the service
                // list can't be read.
                GlobalCurrentStatus.InGameAccelerating = false;
                //恢复暂停的服务
                try
                {
                    ServiceController[] serviceList = ServiceController.GetServices();
                    foreach (ServiceStatus ss in ServiceStatus.ServiceStatusCollection)
                    {
                        var item = serviceList.FirstOrDefault(p => { return p.ServiceName.ToLower() == ss.ServiceName; }); //在系统服务列表中找到对应的项
                        if (item != null)
                        {
                            // For example, a service saved as Running that is now Stopped is
                            // started. One saved as Stopped, or one that is still Running, is left
                            // alone.
                            if (item.Status == ServiceControllerStatus.Stopped && ss.OriginalStatus == ServiceControllerStatus.Running)
                            {
                                // A service that fails to start does not keep the others stopped.
                                try
                                {
                                    item.Start();
                                }
                                catch (Exception ex)
                                {
                                    LogHelper.Log($"[Optimize] [StartRecovery] service_name = {ss.ServiceName} 启动失败：ex = " + ex.Message);
                                }
                            }
                            // Refresh reloads the controller's cached state, so CurrentStatus
                            // shows the status after Start rather than the value read from the
                            // list.
                            item.Refresh();
                            ss.CurrentStatus = item.Status;
                            LogHelper.Log($"[Optimize] [StartRecovery] service_name = {ss.ServiceName} \t original_status = {ss.OriginalStatus} \t current_status = {ss.CurrentStatus} \t service_type = {ss.ServiceType} \t display_name = {ss.DisplayName}");
                        }
                    }
                    LogHelper.Log("[Optimize] [StartRecovery] 完成游戏加速设置的恢复。");
                }
                catch (Exception ex)
                {
                    LogHelper.Log("[Optimize] [StartRecovery] 优化性能停止服务时异常：ex = " + ex.Message);
                }
            }

            // Runs whether or not anything was restarted, and removes the record written by
            // SaveRecoveryDataFile.
            RecoveryDataOperation.Delete();//删除恢复配置数据文件
        }

        /// <summary>
        /// 结束选中的进程
        /// </summary>
        public async Task<int> KillProcesses(List<ProcessInfo> selectedItems)
        {
            // Sum of the Memory values of the entries whose process id was found. It is updated
            // inside the background task and read only after that task is awaited.
            int totalSize = 0;
            await Task.Run(() =>
            {
                foreach (ProcessInfo pi in selectedItems)
                {
                    try
                    {
                        // GetProcessById throws when no process has that id, so an entry whose
                        // process has already exited is logged and adds nothing to the total.
                        System.Diagnostics.Process process =
                System.Diagnostics.Process.GetProcessById(pi.Id);
                        if (process != null)
                        {
                            totalSize += pi.Memory;// 进程占用的内存
                            process.Kill();//结束进程
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("[Optimize] [KillProcesses] 结束选中的进程时异常：ex = " + ex.Message);
                    }
                }
            });
            return totalSize;
        }


    }
}
