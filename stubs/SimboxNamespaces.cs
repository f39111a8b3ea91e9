// Stand-in for the namespaces of the maker's SimBox libraries (see README), which the library's files
// name in using directives without calling anything in them. An empty namespace leaves no trace in an
// assembly, so the library compiles this file itself.
namespace simbox_lib
{
}

namespace simbox_client_lib
{
}
