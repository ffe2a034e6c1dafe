/*
 * Maps an item count and a navigation target to a localized notification text. Convert first sorts
 * the count into Single, Few or Multiple with GetNotificationMessageType. It then picks one of
 * three resource keys for the gallery-photos target or the messages target and reads it from the
 * given manager's DynamicResourceLoader. Any other target, or a count that gets no category,
 * yields an empty string.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Interfaces.Helpers;
using System;

namespace EvlaTec.Localizations
{
    public class NotificationCountConverter
    {
        public static string Convert(int count, NavigationAction notificationType, ILocalizationManager localizationManager)
        {
            // Stays empty when the navigation action is neither of the two handled ones, or when
            // the count falls into no category.
            string message = string.Empty;
            NotificationMessageType messageType = GetNotificationMessageType(count);
            switch (notificationType)
            {
                case NavigationAction.PushGalleryPhotosPage:
                    switch (messageType)
                    {
                        case NotificationMessageType.Single:
                            message = localizationManager.DynamicResourceLoader["SingleRouteNotificationText"];
                            break;
                        case NotificationMessageType.Few:
                            message = localizationManager.DynamicResourceLoader["FewRouteNotificationText"];
                            break;
                        case NotificationMessageType.Multiple:
                            message = localizationManager.DynamicResourceLoader["MultipleRouteNotificationText"];
                            break;
                        default:
                            break;
                    }
                    break;

                case NavigationAction.PushNotificationMessagesPage:
                    switch (messageType)
                    {
                        case NotificationMessageType.Single:
                            message = localizationManager.DynamicResourceLoader["SingleMessageNotificationText"];
                            break;
                        case NotificationMessageType.Few:
                            message = localizationManager.DynamicResourceLoader["FewMessageNotificationText"];
                            break;
                        case NotificationMessageType.Multiple:
                            message = localizationManager.DynamicResourceLoader["MultipleMessageNotificationText"];
                            break;
                        default:
                            break;
                    }
                    break;
            }
            return message;
        }

        /// <summary>
        /// Checks the last one and two decimal digits in order. Exactly 1 is Single. Otherwise a
        /// last digit of 0, 1 or 5 to 9, or last two digits of 10 to 20, is Multiple. A remaining
        /// last digit of 2 to 4 is Few. The teen check runs before the Few check, so 12 is Multiple
        /// while 22 is Few, and 21 is Multiple because only the exact value 1 is Single.
        /// </summary>
        private static NotificationMessageType GetNotificationMessageType(int count)
        {
            NotificationMessageType notificationMessageType = default;
            // A negative count gives negative remainders, e.g. -3 gives lastDigit -3, so no branch
            // matches and the enum default is returned; 0 has last digit 0 and is Multiple.
            int twoLastDigits = count % 100;
            int lastDigit = twoLastDigits % 10;
            if (count == 1)
            {
                notificationMessageType = NotificationMessageType.Single;
            }
            else if (lastDigit == 0 || lastDigit == 1 ||
                    (lastDigit >= 5 && lastDigit <= 9) ||
                    (twoLastDigits >= 10 && twoLastDigits <= 20))
            {
                notificationMessageType = NotificationMessageType.Multiple;
            }
            else if (lastDigit > 1 && lastDigit < 5)
            {
                notificationMessageType = NotificationMessageType.Few;
            }
            return notificationMessageType;
        }
    }
}
