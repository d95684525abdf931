/*
 * Wraps a row enumerator that belongs to a SerializableClientTable and forwards Reset, MoveNext
 * and Current to it unchanged. Its own work is in Dispose. An explicit Dispose sends a
 * "DisposeEnumerator" request with the designer instance ID and the table GUID, unless the table
 * is marked DeletedOnServer. A failed response is logged and not thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Web.DataProviders;

namespace evrilix.ListLabel24.Web.WebDesigner.Client;

/// <summary>
/// Enumerates the rows of a <see cref="SerializableClientTable"/>
/// </summary>
[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
#pragma warning disable CS1591
public class SerializableClientEnumerator : IEnumerator<SerializableBaseRow>
{
    private readonly IEnumerator<SerializableBaseRow> _enumerator;
    /// <summary>
    /// The owning table supplies the HTTP client, the table GUID and the DeletedOnServer flag for
    /// the request in Dispose.
    /// </summary>
    private readonly SerializableClientTable _table;

    public SerializableClientEnumerator(IEnumerator<SerializableBaseRow> enumerator, SerializableClientTable table)
    {
        _enumerator = enumerator;
        _table = table;
    }

    public void Reset()
    {
        _enumerator.Reset();
    }

    public bool MoveNext()
    {
        return _enumerator.MoveNext();
    }

    object IEnumerator.Current => _enumerator.Current;

    public SerializableBaseRow Current => _enumerator?.Current;

    #region Dispose function (from .net manual)

    private bool disposed;

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Runs only when Dispose was never called, because Dispose suppresses finalization. Passing
    /// false skips the server request, since the table and its client may already be finalized.
    /// </summary>
    ~SerializableClientEnumerator()
    {
        Dispose(false);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                // A table the server has already dropped gets no request.
                if (!_table.DeletedOnServer)
                {
                    var response = _table.Client.Get("DisposeEnumerator", _table.Client.DesignerInstanceID.ToString(), _table.TableGuid);
                    if (response.Success)
                    {
                        // The body is read and discarded; only the success status matters here.
                        response.ReadFromJson<string>();
                        // It's OK
                    }
                    else
                    {
                        LoggingHelper.LlCoreDebugOutputLogger.Error(LogCategory.WebDesignerAccess, "Unsuccessful Response of DisposeEnumerator ({0}): {1}", response.StatusCode.ToString(), response.Result);
                    }
                }
            }

            // This is set even after a failed response, so a second Dispose sends nothing.
            disposed = true;
        }
    }

    #endregion
}
#pragma warning restore CS1591
