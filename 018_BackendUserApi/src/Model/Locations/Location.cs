/*
 * Data-contract model for a location entry, serialized with lower-case member names. It carries a
 * name, a description, a free-form status string and a nested Label for city, country and
 * subdivision. Any member missing from the data stays null.
 */
using System.Runtime.Serialization;
namespace Backend.UserApi.Model.Locations
{
	[DataContract]
	public class Location
	{
		private string _name;

		private string _description;

		private Label _labels;

		private string _status;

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
		[DataMember(Name = "labels")]
		public Label Labels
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
		[DataMember(Name = "status")]
		public string Status
		{
			get
			{
				return _status;
			}
			set
			{
				_status = value;
			}
		}

		public Location()
		{
		}
	}
}
