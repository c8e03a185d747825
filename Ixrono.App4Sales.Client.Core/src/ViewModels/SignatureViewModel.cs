/*
 * Stores a signature on the current order: Save writes it as a Base64 image plus drawing points,
 * or clears both when either is null or empty, then closes; Cancel closes without saving.
 */
using System;
using System.Drawing;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class SignatureViewModel : A4SViewModelBase
    {
        public PointF[] SignaturePoints => OrderService.Order.SignatureDrawingPoints;
        
        public void Save(byte[] signature, PointF[] drawingPoints)
        {
            if (drawingPoints == null || drawingPoints.Length == 0 || signature == null || signature.Length == 0)
            {
                OrderService.SaveSignature(null, null);
            }
            else
            {
                OrderService.SaveSignature(Convert.ToBase64String(signature), drawingPoints);
            }

            NavigationService.Close(this);
        }

        public void Cancel()
        {
            NavigationService.Close(this);
        }
    }
}
