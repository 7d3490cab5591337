namespace QualaRix.Model.Client
{
    /// <summary>
    /// The values pair with DialogResult, with SureOrCancel as the default zero value.
    /// </summary>
    public  enum DialogType:int
    {
        /// <summary>
        /// 确定和取消
        /// </summary>
        SureOrCancel = 0,
        /// <summary>
        ///  是和否
        /// </summary>
        YesOrNo,
        /// <summary>
        ///  确定
        /// </summary>
        Sure,
        OKCancel = SureOrCancel,
        YesNo = YesOrNo
    }
}
