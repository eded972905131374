/*
 * Result codes, from success (ERR_OK) through invalid argument, connection, unsupported and fatal
 * failures.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Windows;
using UpdaterDownloader.Properties;

namespace UpdaterDownloader
{
    enum ERROR
    {
        ERR_OK,
        ERR_INVALID_ARG,
        ERR_NOT_CONNECT,
        ERR_NOT_SUPPORTED,
        ERR_FAITAL
    }
}
