/*
 * Registry of LINQ-to-HQL generators that adds nothing to the generators inherited from
 * DefaultLinqToHqlGeneratorsRegistry; its constructor only runs the base constructor.
 */
using NHibernate.Linq.Functions;
using NHibernate.Type;
using NHibernate.Util;

namespace Rhythm
{
    /// <summary>
    /// A custom implementation of the NHibernate.Linq.Functions.DefaultLinqToHqlGeneratorsRegistry
    /// </summary>
    public class CustomLinqToHqlGeneratorRegistry : DefaultLinqToHqlGeneratorsRegistry
    {
        public CustomLinqToHqlGeneratorRegistry()
        {
            
        }

        
        


     



     
    }
}
