/*
 * Names a required field by display name and id. IsValueSet is nullable and starts null, a third
 * state besides true and false.
 */
namespace EvlaTec.DataClasses
{
    public class RequiredField
    {
        public RequiredField(string requiredFieldName, string requiredFieldId)
        {
            RequiredFieldName = requiredFieldName;
            RequiredFieldId = requiredFieldId;
        }
        public bool? IsValueSet { get; set; }
        public string RequiredFieldName { get; set; }
        public string RequiredFieldId { get; set; }
      

    }
}
