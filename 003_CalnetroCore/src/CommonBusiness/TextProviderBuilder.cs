using System.Collections.Generic;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.Base;


namespace Calnetro.Core.CommonBusiness
{
    /// <summary>
    /// Passes the general namespace, resource root folder and a new TextProvider from
    /// Constants.Instance to the base builder. The resource file is keyed by its own name, and the
    /// constructor loads resources at once.
    /// </summary>
    public class TextProviderBuilder: MvxTextProviderBuilder
    {
		public TextProviderBuilder() : base(Constants.Instance.GeneralNamespace, Constants.Instance.RootFolderForResources, new TextProvider()) 
		{
			LoadResources(string.Empty);
		}
		
        protected override IDictionary<string, string> ResourceFiles
        {
            get
            {
                return new Dictionary<string, string>
                {
                    {Constants.Instance.ResourceFileName, Constants.Instance.ResourceFileName}
                };
            }
        }
    }
}
