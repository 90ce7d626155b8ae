namespace DLC
{
	/// <summary>A picture bundle asset (its file has the ".lz4" ending).</summary>
	public class TextureRawBundleAsset : Asset
	{
		public TextureRawBundleAsset(string name) : base(name)
		{
		}

		public override string fileName { get { return name.EndsWith(".lz4") ? name : name + ".lz4"; } }
	}
}
