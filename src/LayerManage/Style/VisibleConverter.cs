/*
 * Converts a bool binding value to a WPF Visibility: true shows the element and false collapses
 * it. ConvertBack maps Visibility back to bool.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Alrato.DiG.CAD.Main.LayerManage.Style
{

   [ValueConversion(typeof(bool), typeof(Visibility))]
   public class VisibleConverter : IValueConverter
   {

      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {

         if (value is bool val)
         {
            return val ? Visibility.Visible : Visibility.Collapsed;
         }
         // A null or non-bool value leaves the element visible rather than hiding it.
         return Visibility.Visible;
      }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         if (value is Visibility visibility)
         {
            // Starts as true, so Visibility.Hidden, which no case matches, converts back as true.
            bool result = true;
            switch (visibility)
            {
               case Visibility.Visible:
                  result = true;
                  break;
               case Visibility.Collapsed:
                  result = false;
                  break;
            }
            return result;
         }
         return default;
      }
   }
}
