/*
 * Data-contract model for a DNS server entry, carrying only the serialized "name" and "label"
 * strings. Both stay null unless present in the data.
 */
using System.Runtime.Serialization;
namespace Backend.UserApi.Model.Locations
{
	[DataContract]
	public class DnsServer
	{
		private string _name;

		private string _label;

		[DataMember(Name = "name")]
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}
		[DataMember(Name = "label")]
		public string Label
		{
			get
			{
				return _label;
			}
			set
			{
				_label = value;
			}
		}

		public DnsServer()
		{
		}
	}
}
