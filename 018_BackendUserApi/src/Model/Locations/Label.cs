/*
 * Data-contract set of geographic labels: "city", "country" and "subdivision". All three are plain
 * strings with no validation, and each stays null when the serialized data omits it.
 */
using System.Runtime.Serialization;
namespace Backend.UserApi.Model.Locations
{
	[DataContract]
	public class Label
	{
		private string _city;

		private string _country;

		private string _subdivision;

		[DataMember(Name = "city")]
		public string City
		{
			get
			{
				return _city;
			}
			set
			{
				_city = value;
			}
		}
		[DataMember(Name = "country")]
		public string Country
		{
			get
			{
				return _country;
			}
			set
			{
				_country = value;
			}
		}
		[DataMember(Name = "subdivision")]
		public string Subdivision
		{
			get
			{
				return _subdivision;
			}
			set
			{
				_subdivision = value;
			}
		}

		public Label()
		{
		}
	}
}
