namespace Norbevia.Comm
{
	/// <summary>
	/// One instance per T, made on first use.
	/// </summary>
	public class Singleton<T> where T : class, new()
	{
		static T instance = null;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new T ();
				}
				return instance;
			}
		}
	}
}
