namespace DLC
{
	/// <summary>A downloadable asset, by its file name, and whether it is on the device.</summary>
	public class Asset
	{
		public string name;
		public bool isLoaded;

		public Asset(string name)
		{
			this.name = name;
		}

		/// <summary>The file the asset is downloaded as.</summary>
		public virtual string fileName { get { return name; } }
	}
}
