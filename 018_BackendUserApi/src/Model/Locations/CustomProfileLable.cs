/*
 * Data-contract holder for a single "description" string, used as the labels object of a custom
 * profile.
 */
using System.Runtime.Serialization;
namespace Backend.UserApi.Model.Locations
{
	[DataContract]
	public class CustomProfileLable
	{
		private string _description;

		[DataMember(Name = "description")]
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}

		public CustomProfileLable()
		{
		}
	}
}
