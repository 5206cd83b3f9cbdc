/* Stand-in for the Windows system libraries kernel32 and user32: only the calls ActionMan makes
   (AllocConsole, GetSystemMenu, EnableMenuItem), mapped by Mono <dllmap> entries in
   ActionMan.exe.config. Built by gcc from ActionMan/ActionMan.csproj. */
#include <stdint.h>

#define MAX_ITEMS 64

static struct { void *menu; uint32_t id; uint32_t flags; } items[MAX_ITEMS];
static int count;

/* A Linux process already has its terminal (or none to be had): like AllocConsole on a process
   that has a console, this fails and leaves standard output as it is. */
int AllocConsole(void)
{
	return 0;
}

/* The window's system menu: the window handle itself stands for it. */
void *GetSystemMenu(void *hWnd, int bRevert)
{
	return hWnd;
}

/* Records the item's new state and returns the previous one, or -1 (0xFFFFFFFF) for an item not
   seen before, as EnableMenuItem does for an item that does not exist. */
uint32_t EnableMenuItem(void *hMenu, uint32_t uIDEnableItem, uint32_t uEnable)
{
	int i;
	uint32_t previous;
	for (i = 0; i < count; i++)
		if (items[i].menu == hMenu && items[i].id == uIDEnableItem)
		{
			previous = items[i].flags;
			items[i].flags = uEnable;
			return previous;
		}
	if (count < MAX_ITEMS)
	{
		items[count].menu = hMenu;
		items[count].id = uIDEnableItem;
		items[count++].flags = uEnable;
	}
	return 0xFFFFFFFF;
}
