/*
 * One type that combines NHibernate's ISession and IStatelessSession, adding no members.
 */
namespace Rhythm.Data
{
    public interface IMixedSession : NHibernate.ISession, NHibernate.IStatelessSession
    {
    }
}
