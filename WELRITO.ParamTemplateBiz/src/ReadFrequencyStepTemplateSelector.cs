/*
 * Chooses the DataTemplate for a ReadFrequencyStep item: steps One and End get the resource keyed
 * "endStepTemplate" and every other step gets "startStepTemplate", looked up from the container.
 */
using System.Windows;
using System.Windows.Controls;
namespace WELRITO.ParamTemplateBiz
{
	public class ReadFrequencyStepTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			string key = "";
			// The unboxing cast throws if the item is not a ReadFrequencyStep.
			ReadFrequencyStep readFrequencyStep = (ReadFrequencyStep)item;
			switch (readFrequencyStep)
			{
			case ReadFrequencyStep.One:
			case ReadFrequencyStep.End:
				key = "endStepTemplate";
				break;
			default:
				key = "startStepTemplate";
				break;
			}
			FrameworkElement frameworkElement = container as FrameworkElement;
			DataTemplate result;
            if (frameworkElement != null)
            {
                // FindResource throws when the key is missing; "as" gives null if the resource is
                // not a DataTemplate.
                result = (frameworkElement.FindResource(key) as DataTemplate);
            }
            else
            {
                result = (null);
            }
			return result;
		}
	}
}
