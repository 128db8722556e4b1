namespace GARDERA.DRALAVIA.EasyConfig
{
	/// <summary>
	/// Paging settings for record queries; Clone gives a separate copy.
	/// </summary>
	public class PageInfo
	{
		public int CountPerPage { get; set; }		//每页数据显示的条数
		public int PageNum { get; set; }			//显示第几页

		/// <summary>
		/// 构造页面信息
		/// </summary>
		/// <param name="coutPerPage"></param>
		/// <param name="pageNum"></param>
		public PageInfo(int coutPerPage,int pageNum)
		{
			CountPerPage=coutPerPage;
			PageNum=pageNum;
		}

		public PageInfo Clone()
		{
			return new PageInfo(CountPerPage, PageNum);
		}
		
	}
}
