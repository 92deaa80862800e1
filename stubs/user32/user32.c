/* Plain stand-in for user32.dll (none here): GetWindow finds no IE child window, as there is none. */
void *GetWindow(void *hWnd, int uCmd)
{
	return 0;
}
