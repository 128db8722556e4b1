namespace GARDERA.DRALAVIA.BatchMultyDownload
{
    /// <summary>
    /// Pairs a register code with its value in text form.
    /// </summary>
    public class CellMessage
    {
        /// <summary>
        /// 要进行读写操作的寄存器
        /// </summary>
        public string RegisterCode { get; set; }

        /// <summary>
        /// 寄存器的值
        /// </summary>
        public string CellValue { get; set; }
    }
}
