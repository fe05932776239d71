namespace GarriTra.Model
{
    /// <summary>
    /// 游戏弹出领取加速球圆球的通知的数据
    /// </summary>
    public class GameEndShowBallReceivedData
    {
        /// <summary>
        /// 用户类型  0非会员用户，弹出防病毒软件拦截提示 2免费版游戏会员，弹出游戏会员营销通知 3普通年费版VIP会员用户，弹出VIP会员提示 4卡片会员用户，弹出防病毒软件拦截提示
        /// </summary>
        public int UserType { get; set; }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string Pirurl { get; set; }

        /// <summary>
        /// 游戏全称名称
        /// </summary>
        public string GameName { get; set; }

        /// <summary>
        /// 通知 Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 游戏监控 Id
        /// </summary>
        public string MonitorId { get; set; }

        /// <summary>
        /// 控制台 会员等级
        /// </summary>
        public string GameHelperLevel { get; set; }
    }
}
