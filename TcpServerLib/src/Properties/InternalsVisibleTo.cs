// Lets the tests reach the LDAP server's internal BER and message classes.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
