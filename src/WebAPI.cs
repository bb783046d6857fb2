namespace SRPG
{
	// One API request: its path under Network.SiteHost, its JSON body and the callback for the answer.
	public class WebAPI
	{
		public class JSON_BodyResponse<T>
		{
			public T body;
		}

		public string name;
		public string body;
		public Network.ResponseCallback callback;
	}
}
