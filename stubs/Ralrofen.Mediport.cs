/*
 * Stand-in for the Ralrofen.Mediport assembly, the document-exchange client that the COM
 * interfaces of Ch.Ralrofen.Mediport.COM front. The interfaces import its namespaces but use none
 * of its types, so the namespaces are declared empty and compiled into the COM assembly.
 */
namespace Ralrofen.Mediport
{
}

namespace Ralrofen.Mediport.Xml
{
}

namespace Ralrofen.Mediport.EkarusCompatibility
{
}
