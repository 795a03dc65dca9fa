namespace ContentCreator
{
	/// <summary>
	/// A component used by the content architect. One could add his own Creator components to the creator builder. Basically, it just has to instantiate the prefab and implement the DestroySelf callback method.
	/// </summary>
	public interface ICreatorComponent
	{
		/// <summary>
		/// Destroy instantiated object.
		/// </summary>
		void DestroySelf();
	}
}
