/*
 * Data-contract model for a custom profile, serialized as "name" plus a nested "labels" object.
 * That object holds the profile's description.
 */
using System.Runtime.Serialization;
namespace Backend.UserApi.Model.Locations
{
	[DataContract]
	public class CustomProfile
	{
		private string _name;

		private CustomProfileLable _labels;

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
		[DataMember(Name = "labels")]
		public CustomProfileLable Labels
		{
			get
			{
				return _labels;
			}
			set
			{
				_labels = value;
			}
		}

		public CustomProfile()
		{
		}
	}
}
