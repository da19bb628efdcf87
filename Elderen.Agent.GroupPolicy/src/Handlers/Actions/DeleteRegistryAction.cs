namespace Elderen.Agent.GroupPolicy.Handlers.Actions
{
    public class DeleteRegistryAction : BaseRegistryAction
    {
        /// <summary>
        /// An empty or null name means there is nothing to delete, so the key is left untouched
        /// instead of the default value being removed. A value that is already absent is no error.
        /// </summary>
        public override void ApplyAction()
        {
            if(!string.IsNullOrEmpty(this.ValueName))
            {
                this.Key.DeleteValue(this.ValueName, false);
            }
        }
    }
}
