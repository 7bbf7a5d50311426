namespace DALLALIN.RMS.Models.ViewModels
{
    /// <summary>
    /// 播放语音实体类
    /// </summary>
    public class PlayVoicePayload
    {
        /// <summary>
        /// 要播放的文本
        /// </summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// 播放重复行号
        /// </summary>
        public int RepeatCount { get; set; } = 1;

        /// <summary>
        /// 声音是否清晰
        /// </summary>
        public bool IsVip { get; set; } = true;

    }
}
