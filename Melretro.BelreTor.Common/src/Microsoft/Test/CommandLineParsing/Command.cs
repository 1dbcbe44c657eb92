namespace Microsoft.Test.CommandLineParsing
{
	#region Using directives

	using System;
	using System.Resources;

	#endregion

	#region Class Command
	/// <summary>
	/// An abstract command executer.
	/// </summary>
	public abstract class Command
	{
		/// <summary>
		/// Executes this command.
		/// </summary>
		public abstract void Execute();

		/// <summary>
		/// The default name of this command.
		/// </summary>
		public virtual string Name
		{
			get
			{
				// The name comes from the runtime type. The last "Command" and everything after it
				// are dropped, so "RunCommandHelper" gives "Run".
				string name = GetType().Name;

				if(name.Contains("Command"))
				{
					return name.Remove(name.LastIndexOf("Command", StringComparison.Ordinal));
				}

				return name;
			}
		}
	}
	#endregion
}
