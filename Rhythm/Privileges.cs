/*
 * Numeric privilege codes grouped by management area, so permission checks can refer to them by
 * name. Each four-member group numbers Read, Create, Edit and Delete consecutively. For example,
 * Role runs from 60 to 63 and Customer from 601 to 604.
 */
namespace Rhythm
{
    public static class Privileges
    {
        /// <summary>
        /// The values are const, so they are copied into calling assemblies at compile time.
        /// Changing one requires recompiling those callers, and codes already stored elsewhere keep
        /// their old number.
        /// </summary>
        public static class Management
        {
            /// <summary>
            /// A fixed set of codes drawn from the groups below. For example, 21 is
            /// Department.Create, 72 is User.Edit and 801 is ProductPayoff.Create.
            /// </summary>
            public static readonly int[] All = new int[]
            {
                5, 21, 50, 61, 72, 82, 90, 90, 602, 700, 801
            };

            public static class Approval
            {
                public const int ContentApproval = 50;
            }

            public static class Customer
            {
                public const int Read = 601;
                public const int Create = 602;
                public const int Edit = 603;
                public const int Delete = 604;
            }

            public static class Department
            {
                public const int Read = 20;
                public const int Create = 21;
                public const int Edit = 22;
                public const int Delete = 23;
            }

            public static class EventLog
            {
                public const int Read = 90;
            }

            public static class FinancialProduct
            {
                public const int Read = 40;
                public const int Create = 41;
                public const int Edit = 42;
                public const int Delete = 43;
            }

            public static class Membership
            {
                public const int UpdateProfile = 5;
            }

            public static class ProductPayoff
            {
                public const int Read = 800;
                public const int Create = 801;
                public const int Edit = 802;
                public const int Delete = 803;
            }

            public static class Role
            {
                public const int Read = 60;
                public const int Create = 61;
                public const int Edit = 62;
                public const int Delete = 63;
            }

            public static class SystemConfiguration
            {
                public const int Read = 80;
                public const int Create = 81;
                public const int Edit = 82;
                public const int Delete = 83;
            }

            public static class SystemLog
            {
                /// <summary>
                /// This equals EventLog.Read, so a check for 90 cannot tell the two apart.
                /// </summary>
                public const int Read = 90;
            }

            public static class Transaction
            {
                public const int Read = 700;
                /// <summary>
                /// ManualTransaction follows Read at 701. This group has no Create, Edit or Delete.
                /// </summary>
                public const int ManualTransaction = 701;
            }

            public static class User
            {
                public const int Read = 70;
                public const int Create = 71;
                public const int Edit = 72;
                public const int Delete = 73;
            }
        }
    }
}
